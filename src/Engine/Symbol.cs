using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// One symbol as it falls through the steps of a spin. It is empty (Config null) until an
    /// operation or the junk filler decides what it shows.
    /// </summary>
    public class Symbol
    {
        private List<SymbolConfig> dirty = new List<SymbolConfig>();
        private bool markedForJunk;

        public Symbol(int x, int y)
        {
            X = x;
            Y = y;
            PositionHistory = new List<Point> {new Point(x, y)};
            TransformHistory = new List<SymbolConfig>();
        }

        public int X { get; set; }
        public int Y { get; set; }
        public SymbolConfig Config { get; set; }
        public bool HasBeenVisited { get; set; }

        /// <summary>
        /// Where the symbol stood at each step it was on the board, the current step last.
        /// </summary>
        public List<Point> PositionHistory { get; private set; }

        /// <summary>
        /// The symbols it was turned into, the latest last.
        /// </summary>
        public List<SymbolConfig> TransformHistory { get; private set; }

        public SymbolConfig CurrentSymbolConfig
        {
            get { return TransformHistory.Count > 0 ? TransformHistory[TransformHistory.Count - 1] : Config; }
        }

        /// <summary>
        /// Still free for an operation: nothing placed, not blasted and not transformed.
        /// </summary>
        public bool isEmpty()
        {
            return Config == null && !markedForJunk;
        }

        public bool Matches(Symbol other)
        {
            return CurrentSymbolConfig != null && CurrentSymbolConfig.Matches(other.CurrentSymbolConfig);
        }

        /// <summary>
        /// True when the config, or one of its kind, would join a match next to this symbol.
        /// </summary>
        public bool IsDirty(SymbolConfig config)
        {
            return dirty.Any(d => d.IsSameKind(config));
        }

        /// <summary>
        /// Claims the empty symbol: it takes a junk symbol when the board is filled.
        /// </summary>
        public void MarkForJunk()
        {
            markedForJunk = true;
        }

        internal int DirtyKindCount
        {
            get { return dirty.Select(d => d.Name).Distinct().Count(); }
        }

        internal void Dirty(SymbolConfig config)
        {
            dirty.Add(config);
        }

        /// <summary>
        /// A copy of what the symbol shows and may show; SymbolQueue fills copies, not the chain's own.
        /// </summary>
        internal Symbol Clone()
        {
            var clone = (Symbol)MemberwiseClone();
            clone.dirty = new List<SymbolConfig>(dirty);
            clone.PositionHistory = new List<Point>(PositionHistory);
            clone.TransformHistory = new List<SymbolConfig>(TransformHistory);
            return clone;
        }

        /// <summary>
        /// Takes back what operations decided on this symbol since the copy was made.
        /// </summary>
        internal void RestoreFrom(Symbol copy)
        {
            Config = copy.Config;
            markedForJunk = copy.markedForJunk;
            dirty = new List<SymbolConfig>(copy.dirty);
            TransformHistory = new List<SymbolConfig>(copy.TransformHistory);
        }
    }
}
