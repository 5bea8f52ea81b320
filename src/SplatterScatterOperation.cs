using Engine;

namespace Collapsing
{
    /// <summary>
    /// Scatters the symbol it is given over free cells, as a transform does.
    /// </summary>
    public class SplatterScatterOperation : TransformGridOperation
    {
        public SplatterScatterOperation(GridOperationConfig config, WeightedSymbolConfig symbol)
            : base(config, symbol)
        {
        }
    }
}
