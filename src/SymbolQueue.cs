using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Collapsing
{
    /// <summary>
    /// Turns a chain of steps into the queue of symbols each column shows, and fills every symbol
    /// still empty with junk that starts no win at any step. It works on copies of the chain's
    /// symbols, so a failed fill leaves the chain as it was.
    /// </summary>
    public class SymbolQueue
    {
        private readonly List<GridOperationNode> nodes;
        private readonly LCG rand;
        private readonly List<WeightedSymbolConfig> symbols;
        private List<Symbol>[] columns;
        private List<Step> steps;
        private List<IGridOperation> operations;
        private int matchLength;

        public SymbolQueue(List<GridOperationNode> nodes, LCG rand, List<WeightedSymbolConfig> symbols)
        {
            this.nodes = nodes;
            this.rand = rand;
            this.symbols = symbols;
        }

        /// <summary>
        /// Per column, the symbols in the order they enter: the first board from the bottom up,
        /// then each refill from the bottom up.
        /// </summary>
        public Queue<Symbol>[] ColumnalSymbolQueue { get; private set; }

        /// <summary>
        /// Copies the symbols of every step, and of the board left after the last step's winners
        /// have gone, into the column queues.
        /// </summary>
        public void CloneColumnQueue()
        {
            var settled = nodes.Last().SpawnNewNode();
            var boards = nodes.Concat(new[] {settled}).ToList();
            var clones = new Dictionary<Symbol, Symbol>();
            columns = Enumerable.Range(0, settled.Grid.Width).Select(x => new List<Symbol>()).ToArray();
            foreach (var node in boards)
            {
                for (var x = 0; x < columns.Length; x++)
                {
                    foreach (var symbol in node.SymbolColumns.Columns[x])
                    {
                        clones[symbol] = symbol.Clone();
                        columns[x].Add(clones[symbol]);
                    }
                }
            }

            steps = boards.Select(node => new Step(node, clones)).ToList();
            settled.RollbackNode(null);
        }

        /// <summary>
        /// Plays the steps out with the operations that judge a win, noting from which step each
        /// transformed symbol shows its new face.
        /// </summary>
        public void PlayOutSymbolQueue(List<IGridOperation> gridOperations)
        {
            operations = gridOperations;
            matchLength = GridOperationNode.MatchLength(operations);
            for (var k = 0; k < nodes.Count; k++)
            {
                foreach (var operation in nodes[k].SelectedOperations.Where(o => o.Operation is TransformGridOperation))
                {
                    var turnedInto = ((TransformGridOperation)operation.Operation).TransformSymbol;
                    foreach (var point in operation.Result.GridPoints)
                    {
                        var symbol = steps[k].Board.GetSymbolAt(point.X, point.Y);
                        foreach (var later in steps.Skip(k + 1))
                        {
                            later.Turned[symbol] = turnedInto;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives each empty symbol a junk symbol that forms no match at any step it stands in, then
        /// checks every step with the operations: only the planned winners may match.
        /// </summary>
        public bool AttemptJunkFill()
        {
            var junk = symbols.Where(s => s.IsJunkable && !s.IsSpecial && !s.Wild).ToList();
            foreach (var symbol in columns.SelectMany(c => c).Where(s => s.Config == null))
            {
                var table = new WeightedTable<WeightedSymbolConfig>(s => s.Weight,
                    junk.Where(c => !symbol.IsDirty(c) && !steps.Any(step => step.WouldMatch(symbol, c, matchLength))));
                if (table.Sum == 0)
                {
                    return false;
                }

                symbol.Config = table.Select(rand.NextInt() % table.Sum);
            }

            return steps.All(step => step.HoldsOnlyPlannedMatches(operations));
        }

        public void FinalizeQueues()
        {
            ColumnalSymbolQueue = columns.Select(c => new Queue<Symbol>(c)).ToArray();
        }

        /// <summary>
        /// One board of the spin, in copies: who stands where, what transformed symbols show, and
        /// who leaves after it.
        /// </summary>
        private class Step
        {
            private readonly Dictionary<Symbol, Point> positions = new Dictionary<Symbol, Point>();
            private readonly HashSet<Symbol> leaving;

            public Step(GridOperationNode node, Dictionary<Symbol, Symbol> clones)
            {
                Board = node.Grid.Clone(true);
                foreach (var cell in Board.Cells)
                {
                    if (cell != null)
                    {
                        cell.Symbol = clones[cell.Symbol];
                    }
                }

                for (var x = 0; x < Board.Width; x++)
                {
                    for (var y = 0; y < Board.Height; y++)
                    {
                        var symbol = Board.GetSymbolAt(x, y);
                        if (symbol != null)
                        {
                            positions[symbol] = new Point(x, y);
                        }
                    }
                }

                leaving = new HashSet<Symbol>(node.LeavingSymbols().Select(s => clones[s]));
                Turned = new Dictionary<Symbol, SymbolConfig>();
            }

            public Grid Board { get; private set; }
            public Dictionary<Symbol, SymbolConfig> Turned { get; private set; }

            private SymbolConfig Shown(Symbol symbol)
            {
                SymbolConfig turned;
                return Turned.TryGetValue(symbol, out turned) ? turned : symbol.Config;
            }

            /// <summary>
            /// Whether the symbol showing config here would join a group of at least length cells
            /// that match it, not all of them leaving.
            /// </summary>
            public bool WouldMatch(Symbol symbol, SymbolConfig config, int length)
            {
                Point start;
                if (!positions.TryGetValue(symbol, out start) || Turned.ContainsKey(symbol))
                {
                    return false;
                }

                var group = Board.GroupAround(start, config, Shown);
                return group.Count >= length && group.Any(p => !leaving.Contains(Board.GetSymbolAt(p.X, p.Y)));
            }

            public bool HoldsOnlyPlannedMatches(List<IGridOperation> operations)
            {
                var view = Board.Clone(false);
                foreach (var pair in positions)
                {
                    view.GetSymbolAt(pair.Value.X, pair.Value.Y).Config = Shown(pair.Key);
                }

                return operations.All(o => o.GetMatches(view).All(m => leaving.Contains(Board.GetSymbolAt(m.X, m.Y))));
            }
        }
    }
}
