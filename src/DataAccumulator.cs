/*
 * Collects spin-generation statistics for a machine. These are counters for attempts, explored
 * nodes and junk fills, plus dictionaries keyed by operation, symbol config, payout or integer
 * count. The Increment extension methods add to a dictionary entry, or create it on first use, so
 * callers never have to check whether a key exists.
 */
using System.Collections.Generic;
using Engine;

namespace Collapsing
{
    public class DataAccumulator
    {
        public DataAccumulator()
        {
            // Every dictionary starts empty, so Increment is safe on first use.
            SpinsAttempted = 0;
            NodesExplored = 0;
            JunkerAttempts = 0;

            GridOperationsAttempted = new Dictionary<IGridOperation, int>();
            GridOperationsSelected= new Dictionary<IGridOperation, int>();
            SymbolConfigsAttempted = new Dictionary<SymbolConfig, int>();
            SymbolConfigsSelected = new Dictionary<SymbolConfig, int>();
            PayoutAttempted = new Dictionary<Payout, int>();
            PayoutSelected = new Dictionary<Payout, int>();
            PayoutReturns = new Dictionary<Payout, double>();
            PayoutTimeToGenerate = new Dictionary<Payout, double>();

            NodeDepthCount = new Dictionary<int, int>();
            TotalOperationPerSpinCount = new Dictionary<int, int>();
        }

        public int SpinsAttempted { get; set; }
        public int NodesExplored { get; set; }
        public int JunkerAttempts { get; set; }
        public Dictionary<IGridOperation, int> GridOperationsAttempted { get; set; }
        public Dictionary<IGridOperation, int> GridOperationsSelected { get; set; }
        /// <summary>
        /// These dictionaries have private getters, so code outside this class can replace them but
        /// cannot read them.
        /// </summary>
        public Dictionary<SymbolConfig, int> SymbolConfigsAttempted { set; private get; }
        public Dictionary<SymbolConfig, int> SymbolConfigsSelected { set; private get; }
        public Dictionary<Payout, int> PayoutAttempted { get; set; }
        public Dictionary<Payout, int> PayoutSelected { get; set; }
        public Dictionary<Payout, double> PayoutReturns { get; set; }
        public Dictionary<Payout, double> PayoutTimeToGenerate { get; set; }
        /// <summary>
        /// Maps the number of nodes in a chain to how many spins produced that many nodes.
        /// </summary>
        public Dictionary<int, int> NodeDepthCount { get; set; }
        public Dictionary<int, int> TotalOperationPerSpinCount { set; private get; }
    }

    public static class DictionaryEx
    {
        /// <summary>
        /// A missing key is added with the amount itself, so two calls adding 1 leave the value at
        /// 2.
        /// </summary>
        public static void Increment<TKey>(this IDictionary<TKey, int> dictionary, TKey key, int amount)
        {
            if (!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, amount);
            }
            else
            {
                dictionary[key] += amount;
            }
        }

        /// <summary>
        /// The same as the int version but with double values, used for accumulated returns and
        /// times in milliseconds.
        /// </summary>
        public static void Increment<TKey>(this IDictionary<TKey, double> dictionary, TKey key, double amount)
        {
            if (!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, amount);
            }
            else
            {
                dictionary[key] += amount;
            }
        }
    }
}
