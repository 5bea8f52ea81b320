namespace Collapsing
{
    public class MatchWithTransformConfig : GridOperationConfig
    {
        public string SymbolToMatch => m_SymbolToMatch;

        string m_SymbolToMatch;
    }
}
