using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// Picks items by weight: with weights 3 and 1, positions 0..2 select the first item and 3 the
    /// second.
    /// </summary>
    public class WeightedTable<T>
    {
        private readonly Func<T, int> weight;
        private readonly List<T> items;

        public WeightedTable(Func<T, int> weight, IEnumerable<T> items)
        {
            this.weight = weight;
            this.items = items.Where(i => weight(i) > 0).ToList();
            Sum = this.items.Sum(weight);
        }

        public int Sum { get; private set; }

        /// <summary>
        /// Selects the item whose weight range holds the position, a value in [0, Sum).
        /// </summary>
        public T Select(int position)
        {
            foreach (var item in items)
            {
                position -= weight(item);
                if (position < 0)
                {
                    return item;
                }
            }

            throw new ArgumentOutOfRangeException(nameof(position));
        }
    }
}
