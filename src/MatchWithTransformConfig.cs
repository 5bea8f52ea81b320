/*
 * Extends GridOperationConfig with a SymbolToMatch string held in a private field.
 */
namespace Collapsing
{
    public class MatchWithTransformConfig : GridOperationConfig
    {
        public string SymbolToMatch { get => m_SymbolToMatch; set => m_SymbolToMatch = value; }

        string m_SymbolToMatch;
    }
}
