using System.Collections.Generic;
using Engine;

namespace Collapsing
{
    public class CollapsingReelConfig
    {
        public string Name { get; set; }

        /// <summary>
        /// 0 draws a fresh seed for every game; any other value repeats the same spins.
        /// </summary>
        public uint Seed { get; set; }

        public int GridWidth { get; set; }
        public int GridHeight { get; set; }

        /// <summary>
        /// GridMask[x, y] is true for the cells in play; null keeps every cell.
        /// </summary>
        public bool[,] GridMask { get; set; }

        public List<WeightedSymbolConfig> WeightedSymbols { get; set; }
        public List<Payout> Payouts { get; set; }
        public List<GridOperationConfig> GridOperations { get; set; }
    }
}
