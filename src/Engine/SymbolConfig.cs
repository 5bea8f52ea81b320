using Collapsing;

namespace Engine
{
    /// <summary>
    /// A kind of symbol. PatternType names the blast pattern in GridPattern.Patterns, if any.
    /// </summary>
    public class SymbolConfig
    {
        public string Name { get; set; }
        public string PatternType { get; set; }

        public GridPattern GetPattern()
        {
            return GridPattern.Patterns[PatternType];
        }

        public virtual bool Matches(SymbolConfig other)
        {
            return IsSameKind(other);
        }

        /// <summary>
        /// Whether the two are one kind of symbol, leaving wilds aside; dirty marks compare this way.
        /// </summary>
        internal virtual bool IsSameKind(SymbolConfig other)
        {
            return other != null && Name == other.Name;
        }
    }
}
