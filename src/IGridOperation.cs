/*
 * Contract for a weighted grid operation that conditions over node lists can gate. It draws
 * randomness from Rand and returns whether it applied, filling a GridOperationResult when it does.
 */
using Engine;
using System.Collections.Generic;

namespace Collapsing
{
    public interface IGridOperation
    {
        int Weight { get; }
        List<ICondition<List<GridOperationNode>>> Conditions { get; }
        LCG Rand { get; set; }
        List<WeightedSymbolConfig> WeightedSymbols { get; set; }
        string BetResource { get; }
        List<ResourceModifier> ResourceGrant { get; }
        List<Symbol> GetMatches(Grid grid);
        bool TryApplyToGrid(double remainingPayout, double maxNegative, IPayoutScalar payoutScalar, Grid grid, out GridOperationResult operationResult);
        int SymbolsAffectedCount();
    }
}
