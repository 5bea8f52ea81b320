using System.Collections.Generic;
using Engine;

namespace Collapsing
{
    /// <summary>
    /// The cells an operation used, each with its payout, and what the operation pays.
    /// </summary>
    public class GridOperationResult
    {
        public GridOperationResult()
        {
            GridPoints = new List<GridPointResult>();
            ResourceGrants = new List<ResourceModifier>();
        }

        public List<GridPointResult> GridPoints { get; set; }
        public double Payout { get; set; }
        public List<ResourceModifier> ResourceGrants { get; set; }
    }
}
