using System.Collections.Generic;
using System.Linq;
using Collapsing;
using Engine;
using Xunit;

namespace Collapsing.Tests
{
    /// <summary>
    /// Replays a result the way the README tells a caller to, checking each step on the way.
    /// </summary>
    public static class Replay
    {
        /// <summary>
        /// Returns the board left at the end. Checks that each step's winners match and are joined,
        /// that no other group of at least length cells matches, and that the queues are used up.
        /// seeOperation sees each operation with the board as its step began.
        /// </summary>
        public static SymbolConfig[,] Run(CollapsingReelGameResult result, int width, int height, int length,
            System.Action<GridOperationWithResults, SymbolConfig[,]> seeOperation = null)
        {
            var queues = result.ColumnSymbolQueue.Select(q => new Queue<Symbol>(q)).ToArray();
            var board = new SymbolConfig[width, height];
            for (var x = 0; x < width; x++)
            {
                for (var y = 0; y < height; y++)
                {
                    board[x, y] = queues[x].Dequeue().Config;
                }
            }

            foreach (var step in result.OperationGraphResults)
            {
                var leaving = new HashSet<Point>();
                foreach (var operation in step.Where(o => !(o.Operation is TransformGridOperation)))
                {
                    leaving.UnionWith(operation.WinningSymbols);
                }

                Assert.Subset(leaving, MatchedCells(board, length));
                var stepStart = (SymbolConfig[,])board.Clone();
                foreach (var operation in step)
                {
                    seeOperation?.Invoke(operation, stepStart);
                    var transform = operation.Operation as TransformGridOperation;
                    if (transform != null)
                    {
                        operation.WinningSymbols.ForEach(p => board[p.X, p.Y] = transform.TransformSymbol);
                        continue;
                    }

                    var blasted = (operation.Result as BombGridOperationResult)?.BlastedPoints.ToPoints() ?? new List<Point>();
                    var matchedCells = operation.WinningSymbols.Except(blasted).ToList();
                    var matched = matchedCells.Select(p => board[p.X, p.Y]).ToList();
                    Assert.True(matched.All(a => matched.All(b => a.Matches(b))), "winning cells do not match: " + operation);
                    Assert.True(Joined(matchedCells), "winning cells are not joined: " + operation);
                }

                for (var x = 0; x < width; x++)
                {
                    var staying = Enumerable.Range(0, height).Where(y => !leaving.Contains(new Point(x, y))).Select(y => board[x, y]).ToList();
                    var entering = Enumerable.Range(0, height - staying.Count).Select(i => queues[x].Dequeue().Config);
                    var column = staying.Concat(entering).ToList();
                    for (var y = 0; y < height; y++)
                    {
                        board[x, y] = column[y];
                    }
                }
            }

            Assert.All(queues, Assert.Empty);
            return board;
        }

        /// <summary>
        /// True when the cells form one group, each reached from the first through neighbours.
        /// </summary>
        private static bool Joined(List<Point> cells)
        {
            return Group(cells[0], cells.Contains).Count == cells.Count;
        }

        /// <summary>
        /// The cells reached from start through neighbours that joins accepts.
        /// </summary>
        private static HashSet<Point> Group(Point start, System.Func<Point, bool> joins)
        {
            var group = new HashSet<Point> {start};
            var open = new Stack<Point>(group);
            while (open.Count > 0)
            {
                var p = open.Pop();
                foreach (var n in new[] {new Point(p.X + 1, p.Y), new Point(p.X - 1, p.Y), new Point(p.X, p.Y + 1), new Point(p.X, p.Y - 1)})
                {
                    if (joins(n) && group.Add(n))
                    {
                        open.Push(n);
                    }
                }
            }

            return group;
        }

        /// <summary>
        /// The cells in a connected group of at least length cells that match the group's first cell.
        /// </summary>
        public static HashSet<Point> MatchedCells(SymbolConfig[,] board, int length)
        {
            var matched = new HashSet<Point>();
            for (var x = 0; x < board.GetLength(0); x++)
            {
                for (var y = 0; y < board.GetLength(1); y++)
                {
                    if (board[x, y] is WeightedSymbolConfig start && start.Wild)
                    {
                        continue;
                    }

                    var group = Group(new Point(x, y), n => n.X >= 0 && n.Y >= 0 && n.X < board.GetLength(0) && n.Y < board.GetLength(1) &&
                        board[x, y].Matches(board[n.X, n.Y]));

                    if (group.Count >= length)
                    {
                        matched.UnionWith(group);
                    }
                }
            }

            return matched;
        }
    }
}
