namespace Engine
{
    /// <summary>
    /// A symbol the game may place, with its weight. Symbols of one match group (other than 0)
    /// match each other, so plain symbols match a special one of their group; a wild matches all.
    /// </summary>
    public class WeightedSymbolConfig : SymbolConfig
    {
        public WeightedSymbolConfig()
        {
            IsJunkable = true;
        }

        public WeightedSymbolConfig(string name, int weight, bool wild, int matchGroup, bool isSpecial, bool isJunkable)
        {
            Name = name;
            Weight = weight;
            Wild = wild;
            MatchGroup = matchGroup;
            IsSpecial = isSpecial;
            IsJunkable = isJunkable;
        }

        public int Weight { get; set; }
        public bool Wild { get; set; }
        public int MatchGroup { get; set; }
        public bool IsSpecial { get; set; }

        /// <summary>
        /// Whether the junk filler may use this symbol for cells that win nothing.
        /// </summary>
        public bool IsJunkable { get; set; }

        public override bool Matches(SymbolConfig other)
        {
            var weighted = other as WeightedSymbolConfig;
            return IsSameKind(other) || Wild || (weighted != null && weighted.Wild);
        }

        internal override bool IsSameKind(SymbolConfig other)
        {
            var weighted = other as WeightedSymbolConfig;
            return base.IsSameKind(other) || (weighted != null && MatchGroup != 0 && MatchGroup == weighted.MatchGroup);
        }
    }
}
