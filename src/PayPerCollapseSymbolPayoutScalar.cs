/*
 * Scores a collapse as symbol count times a per-match score times the amount granted in the
 * operation's bet resource. A match counter, set to 1 on reset and moved up or down as nodes are
 * added or rolled back, selects the per-match score.
 */
using Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Collapsing {
    public class PayPerCollapseSymbolPayoutScalar : IPayoutScalar {
        public PayPerCollapseSymbolPayoutScalar(PayPerSymbolConfig config) {
            Config = config;
        }

        public PayPerSymbolConfig Config { get; private set; }

        /// <summary>
        /// Starts at 0 until ResetPayoutState runs; GetCurrentPayoutState exposes it.
        /// </summary>
        int Matches { get; set; }

        #region IPayoutScalar Members

        public double GetScaledPayout(Grid grid, List<Symbol> symbols, IGridOperation operation) {
            return GetEstimatedPayout(symbols.Count, operation);
        }

        public double GetEstimatedPayout(int symbolCount, IGridOperation operation) {
            double score = 0;
            ResourceModifier resource = operation.ResourceGrant.Where(s => s.Name.ToLower() == operation.BetResource.ToLower()).FirstOrDefault();
            if (resource != null) {
                // Example: 5 symbols, a score of 2 for the current match count and a resource
                // amount of 3 give 30. If no granted resource matches the bet resource's name,
                // ignoring case, the payout is 0.
                score = symbolCount * Config.GetScoreForMatches(Matches) * resource.Amount;
            }
            return score;
        }

        public void NotifyOperationAdded(IGridOperation operation) {
            
        }

        public void NotifyOperationRollback(IGridOperation operation) {
            
        }

        public int GetCurrentPayoutState() {
            return Matches;
        }

        public void ResetPayoutState() {
            Matches = 1;
        }

        public void NotifyNodeAdded(GridOperationNode node) {
            Matches++;
        }

        public void NotifyNodeRollback(GridOperationNode node) {
            Matches--;
        }

        public List<ResourceModifier> GetScaledResourceModifiers(Grid grid, List<Symbol> symbols, IGridOperation operation) {
            return new List<ResourceModifier>();
        }

        #endregion
    }
}
