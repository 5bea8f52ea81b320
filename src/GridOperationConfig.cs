using System.Collections.Generic;
using Engine;

namespace Collapsing
{
    public class GridOperationConfig
    {
        public GridOperationConfig()
        {
            BetResource = "Credits";
            ResourceGrant = new List<ResourceModifier>();
        }

        /// <summary>
        /// Picks the operation in the factory: "Match", "BombMatch" or "SplatterScatter" (the
        /// derived configs pick theirs by type).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Cells in a match; for a transform, cells turned.
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// Bombs chained after the first one (BombMatch).
        /// </summary>
        public int CascadeLength { get; set; }

        /// <summary>
        /// The weighted symbol the operation places (BombMatch, Transform).
        /// </summary>
        public string SpecialSymbol { get; set; }

        public int Weight { get; set; }
        public List<ICondition<List<GridOperationNode>>> Conditions { get; set; }

        /// <summary>
        /// The resource the payout is measured in; a grant of this name scales the payout.
        /// </summary>
        public string BetResource { get; set; }

        public List<ResourceModifier> ResourceGrant { get; set; }
    }
}
