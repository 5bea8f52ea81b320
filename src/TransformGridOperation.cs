using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Collapsing
{
    /// <summary>
    /// Turns Length free cells, no two side by side, into one symbol: they keep standing on the
    /// board and show that symbol from the next step on. Its result's GridPoints are the turned
    /// cells, which do not leave.
    /// </summary>
    public class TransformGridOperation : AbstractGridOperation, IGridOperation
    {
        private readonly WeightedSymbolConfig transformSymbol;

        public TransformGridOperation(TransformConfig config)
            : this(config, null)
        {
        }

        protected TransformGridOperation(GridOperationConfig config, WeightedSymbolConfig symbol)
            : base(config)
        {
            Config = config;
            transformSymbol = symbol;
        }

        public GridOperationConfig Config { get; private set; }

        /// <summary>
        /// The symbol the cells turn into: the one handed in, else the weighted symbol named
        /// SpecialSymbol.
        /// </summary>
        public WeightedSymbolConfig TransformSymbol
        {
            get { return transformSymbol ?? WeightedSymbols.First(s => s.Name == Config.SpecialSymbol); }
        }

        public List<Symbol> GetMatches(Grid grid)
        {
            return new List<Symbol>();
        }

        public bool TryApplyToGrid(double remainingPayout, double maxNegative, IPayoutScalar payoutScalar, Grid grid, out GridOperationResult operationResult)
        {
            operationResult = null;
            if (remainingPayout - payoutScalar.GetEstimatedPayout(Config.Length, this) < maxNegative)
            {
                return false;
            }

            var chosen = new List<Symbol>();
            var available = grid.GetAvailableStartingSymbolsForOperation(TransformSymbol);
            while (chosen.Count < Config.Length && available.Count > 0)
            {
                var symbol = available[Rand.NextInt() % available.Count];
                chosen.Add(symbol);
                available = available.Where(s => Math.Abs(s.X - symbol.X) + Math.Abs(s.Y - symbol.Y) > 1).ToList();
            }

            if (chosen.Count < Config.Length)
            {
                return false;
            }

            foreach (var symbol in chosen)
            {
                // The symbol's own face, shown until now, is still to be junk-filled.
                symbol.MarkForJunk();
                symbol.TransformHistory.Add(TransformSymbol);
            }

            operationResult = new GridOperationResult();
            PopulatePayoutResult(operationResult, payoutScalar, grid, chosen);
            return true;
        }

        public int SymbolsAffectedCount()
        {
            return Config.Length;
        }
    }
}
