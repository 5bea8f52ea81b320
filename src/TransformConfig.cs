namespace Collapsing
{
    /// <summary>
    /// Turns Length free cells into the weighted symbol named SpecialSymbol.
    /// </summary>
    public class TransformConfig : GridOperationConfig
    {
    }
}
