/*
 * Contract for scaling payouts and resource modifiers for the symbols an operation touches. It
 * keeps a payout state that can be reset, read, and notified of added or rolled-back operations
 * and nodes.
 */
using Engine;
using System.Collections.Generic;

namespace Collapsing
{
    public interface IPayoutScalar
    {
        double GetScaledPayout(Grid grid, List<Symbol> symbols, IGridOperation operation);
        /// <summary>
        /// Used before any grid change, when only a symbol count is known.
        /// </summary>
        double GetEstimatedPayout(int symbolCount, IGridOperation operation);
        List<ResourceModifier> GetScaledResourceModifiers(Grid grid, List<Symbol> symbols, IGridOperation operation);

        void ResetPayoutState();

        int GetCurrentPayoutState();

        void NotifyOperationAdded(IGridOperation operation);
        void NotifyOperationRollback(IGridOperation operation);

        void NotifyNodeAdded(GridOperationNode node);

        void NotifyNodeRollback(GridOperationNode node);

    }
}
