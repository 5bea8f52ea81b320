/*
 * Holds one grid cell's coordinates together with a credit modifier for that cell.
 */
using Engine;

namespace Collapsing {
    public class GridPointResult {
        private int x;
        private int y;
        private double creditModifier;

        public GridPointResult(int x, int y, double creditModifier) {
            X = x;
            Y = y;
            CreditModifier = creditModifier;
        }

        public int X {
            get { return x; }
            set { x = value; }
        }

        public int Y {
            get { return y; }
            set { y = value; }
        }

        public double CreditModifier {
            get { return creditModifier; }
            set { creditModifier = value; }
        }

        /// <summary>
        /// The conversion keeps only X and Y, so CreditModifier is lost when a result is used as a
        /// Point.
        /// </summary>
        public static implicit operator Point(GridPointResult gridPointResult) {
            return new Point(gridPointResult.X, gridPointResult.Y);
        }
    }
}
