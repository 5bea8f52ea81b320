using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Collapsing
{
    /// <summary>
    /// What every grid operation reads from its config, and how it reports a payout.
    /// </summary>
    public abstract class AbstractGridOperation
    {
        protected AbstractGridOperation(GridOperationConfig config)
        {
            Weight = config.Weight;
            Conditions = config.Conditions;
            BetResource = config.BetResource;
            ResourceGrant = config.ResourceGrant;
        }

        public int Weight { get; set; }
        public List<ICondition<List<GridOperationNode>>> Conditions { get; set; }
        public string BetResource { get; set; }
        public List<ResourceModifier> ResourceGrant { get; set; }
        public LCG Rand { get; set; }
        public List<WeightedSymbolConfig> WeightedSymbols { get; set; }

        /// <summary>
        /// Records each symbol's cell with its own scaled payout, the payout of them all, and the
        /// resources granted.
        /// </summary>
        protected void PopulatePayoutResult(GridOperationResult result, IPayoutScalar scalar, Grid grid, List<Symbol> symbols)
        {
            var operation = (IGridOperation)this;
            result.GridPoints = symbols
                .Select(s => new GridPointResult(s.X, s.Y, scalar.GetScaledPayout(grid, new List<Symbol> {s}, operation)))
                .ToList();
            result.Payout = scalar.GetScaledPayout(grid, symbols, operation);
            result.ResourceGrants = ResourceGrant.Concat(scalar.GetScaledResourceModifiers(grid, symbols, operation)).ToList();
        }
    }
}
