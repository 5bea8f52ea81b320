/*
 * Pairs a grid symbol with an integer time value; both can be set.
 */
using Engine;

namespace Collapsing {
    public class NeighborAtTime {
        public NeighborAtTime(Symbol cell, int time) {
            Cell = cell;
            Time = time;
        }

        public Symbol Cell { get; set; }
        public int Time { get; set; }
    }
}
