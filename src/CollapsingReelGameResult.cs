/*
 * Holds one spin's output: the bet, merged grants, expired buffs, the per-node operation graph and
 * the final symbol queue of each column. CreateReelGame sets these fields, and ToString renders
 * the graph.
 */
using System.Collections.Generic;
using Engine;

namespace Collapsing
{
    public class CollapsingReelGameResult : IGameResult
    {
        private string gameName;
        private Resource betResource;
        private double creditResultScalar;
        private List<Resource> resourceGranted;
        private List<CellBuff> expiredBuffs;
        private Queue<Queue<GridOperationWithResults>> operationGraphResults;
        private Queue<Symbol>[] columnSymbolQueue;
        
        public CollapsingReelGameResult()
        {
        }

        public string GameName
        {
            // The name can be set but not read back through this type.
            set { gameName = value; }
        }

        public Resource BetResource
        {
            get { return betResource; }
            set { betResource = value; }
        }

        /// <summary>
        /// Holds the credits bet, which is the multiplier that ApplyResources uses for the credits
        /// grant.
        /// </summary>
        public double CreditResultScalar
        {
            get { return creditResultScalar; }
            set { creditResultScalar = value; }
        }

        public List<Resource> ResourceGranted
        {
            get { return resourceGranted; }
            set { resourceGranted = value; }
        }

        public List<CellBuff> ExpiredBuffs
        {
            get { return expiredBuffs; }
            set { expiredBuffs = value; }
        }

        /// <summary>
        /// There is one inner queue per node of the result chain, holding that node's operations in
        /// order.
        /// </summary>
        public Queue<Queue<GridOperationWithResults>> OperationGraphResults
        {
            get { return operationGraphResults; }
            set { operationGraphResults = value; }
        }

        public Queue<Symbol>[] ColumnSymbolQueue
        {
            get { return columnSymbolQueue; }
            set { columnSymbolQueue = value; }
        }

        public override string ToString()
        {
            string results = "";
            foreach (var queue in OperationGraphResults)
            {
                // Each node's operations are joined with " |" inside brackets, and every group is
                // prefixed with ", ". For example, two nodes with operations a, b and c give ", [a
                // |b ], [c ]".
                results = $"{results}, [{string.Join(" |", queue)} ]";
            }

            return results;
        }

    }

}
