using System.Collections.Generic;
using Engine;

namespace Collapsing
{
    /// <summary>
    /// Pairs one grid operation with its result and the resources it pays out.
    /// </summary>
    public class GridOperationWithResults
    {
        private IGridOperation operation;
        private List<Resource> payouts;
        private GridOperationResult result;
        private int payoutScalarState;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Collapsing.GridOperationWithResults"/> class.
        /// </summary>
        /// <param name="operation">Operation.</param>
        /// <param name="result">Result.</param>
        public GridOperationWithResults(IGridOperation operation, GridOperationResult result)
        {
            // The properties are set before the loop, but the loop reads the result parameter, not
            // the Result property.
            Operation = operation;
            Result = result;

            var payoutList = new List<Resource>();

            // Builds one payout per resource grant. Each payout takes only the grant's name, and
            // every payout gets the same Count, result.Payout. For example, two grants with Payout
            // 50 give two resources of 50 each. Result must not be null. No grants gives an empty
            // Payouts list.
            foreach (var resourceModifier in result.ResourceGrants)
            {
                var payout = new Resource();
                payout.Name = resourceModifier.Name;
                payout.Count = result.Payout;

                payoutList.Add(payout);
            }

            Payouts = new List<Resource>(payoutList);
        }

        /// <summary>
        /// Gets or sets the operation.
        /// </summary>
        /// <value>The operation.</value>
        public IGridOperation Operation
        {
            get { return operation; }
            set { operation = value; }
        }

        /// <summary>
        /// Gets or sets the payouts.
        /// This is a convienience thing, i care about more than 1 type of resource awarded at the completion of an Operation.
        /// </summary>
        /// <value>The payouts.</value>
        public List<Resource> Payouts
        {
            get { return payouts; }
            set { payouts = value; }
        }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        public GridOperationResult Result
        {
            get { return result; }
            set { result = value; }
        }

        public int PayoutScalarState {
            get { return payoutScalarState; }
            set { payoutScalarState = value; }
        }

        /// <summary>
        /// Gets the winning symbols as points.
        /// </summary>
        /// <value>The winning symbols.</value>
        public List<Point> WinningSymbols { get { return Result.GridPoints.ToPoints(); } }

        public override string ToString()
        {
            string final = "";
            
            foreach (Point p in WinningSymbols)
                final = string.Format("{0}, ({1}, {2})", final, p.X, p.Y);
            
            return final;
        }
    }
}
