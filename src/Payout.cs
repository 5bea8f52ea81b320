/*
 * Holds a minimum and maximum payout multiplier with an integer weight; all three start at 0 and
 * are set through plain properties.
 */
using System;
using Engine;

namespace Collapsing {
    /// <summary>
    /// A payout multiplier range with a weight.
    /// </summary>
    public class Payout {
        double minMultiplier = 0;
        double maxMultiplier = 0;
        int weight = 0;

        public Payout() {

        }

        public double MinMultiplier {
            get {
                return minMultiplier;
            }
            set {
                minMultiplier = value;
            }
        }

        public double MaxMultiplier {
            get {
                return maxMultiplier;
            }
            set {
                maxMultiplier = value;
            }
        }

        public int Weight {
            get {
                return weight;
            }
            set {
                weight = value;
            }
        }

        /// <summary>
        /// Prints only the range, so a minimum of 1.5 and a maximum of 3 give "1.5 to 3"; the
        /// weight is left out.
        /// </summary>
        public override string ToString() {
            return String.Format("{0} to {1}", MinMultiplier, MaxMultiplier);
        }
    }
}
