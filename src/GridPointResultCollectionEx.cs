using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Collapsing
{
    public static class GridPointResultCollectionEx
    {
        /// <summary>
        /// Converts a collection of GridPointResult objects into a collection of Point
        /// </summary>
        public static List<Point> ToPoints(this IEnumerable<GridPointResult> gridPointResults) {
            // Returns a new list each call and drops CreditModifier. An empty input gives an empty
            // list.
            return gridPointResults.Select(r => new Point(r.X, r.Y)).ToList();
        }
    }
}
