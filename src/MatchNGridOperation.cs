/*
 * Finds and creates groups of Config.Length matching symbols on a Grid. GetMatches scans every
 * cell through SymbolHasMatches. That method tries four straight runs that start or end at the
 * cell, then a depth-first crawl through adjacent matching symbols, clearing visit flags
 * afterwards. TryApplyToGrid works the other way: after a payout estimate check, it picks a
 * weighted symbol config and grows a group of empty cells with Walk from a weighted starting cell.
 * It then fills those cells and records the payout. Walk rejects any cell that, at some depth of
 * position history, would join three or more path cells into one adjacent group.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Collapsing
{
    public class MatchNGridOperation : AbstractGridOperation, IGridOperation
    {
        internal MatchNGridOperation(GridOperationConfig config) : base(config)
        {
            Config = config;
        }

        public GridOperationConfig Config { get; protected set; }

        /// <summary>
        /// Visits each cell once, column by column, so each qualifying cell adds its symbol once;
        /// empty cells fail the null check in SymbolHasMatches.
        /// </summary>
        public virtual List<Symbol> GetMatches(Grid grid)
        {
            var matched = new List<Symbol>();

            for (var x = 0; x < grid.Width; x++)
            {
                for (var y = 0; y < grid.Height; y++)
                {
                    var currentSymbol = grid.GetSymbolAt(x, y);

                    if (SymbolHasMatches(grid, currentSymbol, x, y))
                    {
                        matched.Add(currentSymbol);
                    }
                }
            }

            return matched;
        }

        public bool SymbolHasMatches(Grid grid, Symbol currentSymbol, int x, int y)
        {
            // Empty cells and symbols without a config never count as matched.
            if (currentSymbol == null || currentSymbol.Config == null)
            {
                return false;
            }

            // Leftward run from x-Length+1 to x: with Length 3, x must be at least 2, and x = 2
            // reads columns 2, 1 and 0. All Length entries, currentSymbol included, must be
            // non-null, configured and match currentSymbol.
            if (x >= Config.Length - 1)
            {
                var horizontal = new List<Symbol> {currentSymbol};

                for (var i = 1; i < Config.Length; i++)
                {
                    horizontal.Add(grid.GetSymbolAt(x - i, y));
                }

                var horizontalMatchCount = horizontal.Where(s => s != null && s.Config != null && s.Matches(currentSymbol))
                    .Count();

                if (horizontalMatchCount == Config.Length)
                {
                    return true;
                }
            }

            // Rightward run from x to x+Length-1; with Width 5 and Length 3 this bound allows x up
            // to 1.
            if (x <= grid.Width - 1 - Config.Length)
            {
                var horizontal = new List<Symbol> {currentSymbol};

                for (var i = 1; i < Config.Length; i++)
                {
                    horizontal.Add(grid.GetSymbolAt(x + i, y));
                }

                var horizontalMatchCount = horizontal.Where(s => s != null && s.Config != null && s.Matches(currentSymbol))
                    .Count();

                if (horizontalMatchCount == Config.Length)
                {
                    return true;
                }
            }

            // Upward run ending at y, mirroring the leftward check.
            if (y >= Config.Length - 1)
            {
                var vertical = new List<Symbol> {currentSymbol};

                for (var i = 1; i < Config.Length; i++)
                {
                    vertical.Add(grid.GetSymbolAt(x, y - i));
                }

                var verticalMatchCount = vertical.Where(s => s != null && s.Config != null && s.Matches(currentSymbol))
                    .Count();

                if (verticalMatchCount == Config.Length)
                {
                    return true;
                }
            }

            // Downward run starting at y, mirroring the rightward check.
            if (y <= grid.Height - 1 - Config.Length)
            {
                var vertical = new List<Symbol> {currentSymbol};

                for (var i = 1; i < Config.Length; i++)
                {
                    vertical.Add(grid.GetSymbolAt(x, y + i));
                }

                var verticalMatchCount = vertical.Where(s => s != null && s.Config != null && s.Matches(currentSymbol))
                    .Count();

                if (verticalMatchCount == Config.Length)
                {
                    return true;
                }
            }

            // Fallback for bent shapes: a chain of connected matching symbols reached to depth
            // Length-1. CleanVisits follows because CrawlGrid leaves HasBeenVisited set on the
            // symbols it touched, and that flag filters later crawls.
            var crawlResult = CrawlGrid(grid, currentSymbol, Config.Length - 1);
            grid.CleanVisits();

            if (crawlResult)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Depth counts the cells still needed after this one. With Length 3, start (depth 2) to
        /// neighbour (depth 1) to neighbour (depth 0) returns true after three chained cells. Each
        /// step matches against the current cell's config, and visit flags stay set when a branch
        /// fails.
        /// </summary>
        private bool CrawlGrid(Grid grid, Symbol startingCell, int depth)
        {
            startingCell.HasBeenVisited = true;
            var adjacentCells = grid.GetAllAdjacentSymbols(new Point(startingCell.X, startingCell.Y));
            var matchingCells = adjacentCells
                .Where(s => s != null && s.Config != null && !s.HasBeenVisited && s.Config.Matches(startingCell.Config))
                .ToList();

            if (depth == 0)
            {
                return true;
            }

            if (matchingCells.Count > 0)
            {
                foreach (var cell in matchingCells)
                {
                    cell.HasBeenVisited = true;

                    if (CrawlGrid(grid, cell, depth - 1))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false with a null result when the estimate is out of bounds or no group of
        /// Length cells is found. The grid is only written by PopulateMatchingSymbols, after both
        /// checks pass.
        /// </summary>
        public virtual bool TryApplyToGrid(double remainingPayout, double maxNegative, IPayoutScalar scalar, Grid grid, out GridOperationResult result)
        {
            result = null;

            if (DoesEstimatedPayoutExceedLimits(remainingPayout, maxNegative, scalar))
            {
                return false;
            }

            var selectedSymbolConfig = SelectSymbolConfigForMatchOperation();

            if (!TryGetMatchingSymbols(grid, selectedSymbolConfig, out var startingSymbol, out var selectedSymbols))
            {
                return false;
            }

            PopulateMatchingSymbols(grid, selectedSymbols, selectedSymbolConfig);
                
            result = new GridOperationResult();
            PopulatePayoutResult(result, scalar, grid, selectedSymbols);

            return true;
        }

        protected WeightedSymbolConfig SelectSymbolConfigForMatchOperation()
        {
            var table = new WeightedTable<WeightedSymbolConfig>((s) => s.Weight,
                WeightedSymbols.Where((s) => s.Wild == false && s.IsSpecial == false));
            // Rand.NextInt() % Sum gives a value from 0 to Sum-1 for the weighted pick; wild and
            // special configs are excluded.
            return table.Select(Rand.NextInt() % table.Sum);
        }

        protected bool TryGetMatchingSymbols(Grid grid, SymbolConfig selectedSymbol, out Symbol startingSymbol,
            out List<Symbol> selectedSymbols)
        {
            var visitedSymbols = new Stack<Symbol>();
            startingSymbol = null;
            selectedSymbols = null;
            var availableStartingCells = grid.GetAvailableStartingSymbolsForOperation(selectedSymbol);

            if (availableStartingCells.Count == 0)
            {
                return false;
            }

            while (availableStartingCells.Count > 0)
            {
                // Starts are weighted by Y+1, so a cell at Y 4 is five times as likely as one at Y
                // 0.
                var table = new WeightedTable<Symbol>(c => c.Y + 1,
                    availableStartingCells);
                var current = table.Select(Rand.NextInt() % table.Sum);
                // Removed so a failed start is not tried again.
                availableStartingCells.Remove(current);
                visitedSymbols.Push(current);
                startingSymbol = current;
                var dirty = new List<Symbol> {current};
                var adjacentEmptyCells = grid.GetAdjacentEmptySymbolsSafeForSymbol(new Point(current.X, current.Y), selectedSymbol);

                if (Walk(adjacentEmptyCells, visitedSymbols, dirty, grid, Config.Length, new Point(current.X, current.Y), selectedSymbol))
                {
                    break;
                }

                // A failed Walk leaves only the start on the stack, so popping it empties the
                // stack for the next start.
                visitedSymbols.Pop();
            }

            // Also false when every start failed and the stack is empty. On success, the list is
            // in stack order, with the last placed cell first.
            if (visitedSymbols.Count != Config.Length)
            {
                return false;
            }

            selectedSymbols = visitedSymbols.ToList();

            return true;
        }
        
        protected bool DoesEstimatedPayoutExceedLimits(double remainingPayout, double maxNegative, IPayoutScalar scalar)
        {
            // Example: remaining 10, estimate 15, maxNegative -3 gives -5 < -3, so the operation
            // is rejected.
            var estimatedPayout = scalar.GetEstimatedPayout(Config.Length, this);
            return remainingPayout - estimatedPayout < maxNegative;
        }

        /// <summary>
        /// Each cell draws its own config from the non-special configs matching the chosen one, so
        /// cells may differ while still matching; the parameter is overwritten on each draw.
        /// </summary>
        protected void PopulateMatchingSymbols(Grid grid, List<Symbol> selectedSymbols, WeightedSymbolConfig selectedSymbolConfig)
        {
            var weightedTable = new WeightedTable<WeightedSymbolConfig>((s) => s.Weight,
                WeightedSymbols.Where((s) =>
                    s.Matches(selectedSymbolConfig) && s.IsSpecial == false));

            foreach (var symbol in selectedSymbols)
            {
                selectedSymbolConfig = weightedTable.Select(Rand.NextInt() % weightedTable.Sum);
                grid.PlaceSymbol(symbol, selectedSymbolConfig, true);
            }
        }

        /// <summary>
        /// Backtracking search that grows progress to count cells. Candidates are the safe empty
        /// neighbours of every cell on the path, so groups may branch rather than form a line. A
        /// step is popped and removed from dirty when the recursive call cannot finish from it.
        /// Returns true when progress holds count cells, which also ends the loop at every level
        /// above.
        /// </summary>
        public bool Walk(List<Symbol> possible, Stack<Symbol> progress, List<Symbol> dirty, Grid grid, int count, Point startPoint, SymbolConfig symbol)
        {
            while (possible.Count > 0 && progress.Count != count)
            {
                var selected = possible[Rand.NextInt() % possible.Count];
                // Removed so this level never retries a cell after backtracking from it.
                possible.Remove(selected);

                progress.Push(selected);
                dirty.Add(selected);

                var newPossible = new List<Symbol>();
                var added = new List<Symbol>();

                // Reverse yields the stack in push order.
                foreach (var visited in progress.ToArray().Reverse())
                {
                    var adjacent = grid.GetAdjacentEmptySymbolsSafeForSymbol(new Point(visited.X, visited.Y), symbol);

                    foreach (var adjS in adjacent)
                    {
                        if (!added.Contains(adjS))
                        {
                            var thisSymbol = new List<Symbol>() {adjS};
                            // The starting cell is left out of the history check.
                            if (!WillCauseMatchThreeInHistory(thisSymbol, progress.Where((gc) => gc.X != startPoint.X || gc.Y != startPoint.Y).ToList()))
                            {
                                newPossible.Add(adjS);
                            }
                        }
                    }
                }

                // dirty holds the cells on the current path, so filtering stops a cell being used
                // twice; the recursive call gets a copy, so its additions do not leak back.
                var nextPossible = newPossible.Where((c) => !dirty.Contains(c)).ToList();

                if (!Walk(nextPossible, progress, new List<Symbol>(dirty), grid, count, startPoint, symbol))
                {
                    progress.Pop();
                    dirty.Remove(selected);
                }
            }

            return progress.Count == count;
        }

        /// <summary>
        /// Checks every history depth from 0, the latest position, up to the longest history among
        /// others. Copies are passed because WillCauseMatchThree moves symbols between its lists.
        /// </summary>
        private bool WillCauseMatchThreeInHistory(List<Symbol> matched, List<Symbol> others)
        {
            var maxHistoryDepth = 0;
            foreach (var other in others)
            {
                if (maxHistoryDepth < other.PositionHistory.Count)
                {
                    maxHistoryDepth = other.PositionHistory.Count;
                }
            }
			
            for (var i = 0; i < maxHistoryDepth; i++)
            {
                if (WillCauseMatchThree(matched.ToList(), others.ToList(), i))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Flood fill at one history depth: any other symbol one step away on one axis with the
        /// same coordinate on the other joins matched, repeating until none join. Example:
        /// candidate (2,1), others (2,2) and (2,3): the first pass adds (2,2), the second adds
        /// (2,3), the third adds nothing, and 3 &gt;= 3 returns true.
        /// </summary>
        private bool WillCauseMatchThree(List<Symbol> matched, List<Symbol> others, int historyDepth)
        {
            var toadd = new List<Symbol>();
            var toReturn = false;
            foreach (var other in others)
            {
                foreach (var match in matched)
                {
                    // Symbols whose history is too short for this depth are skipped.
                    if (match.PositionHistory.Count < historyDepth + 1 ||
                        other.PositionHistory.Count < historyDepth + 1)
                    {
                        continue;
                    }
					
                    // Depth 0 reads the last recorded position, and depth 1 the one before.
                    var matchPosition = match.PositionHistory[match.PositionHistory.Count - historyDepth - 1];
                    var otherPosition = other.PositionHistory[other.PositionHistory.Count - historyDepth - 1];

                    if ((matchPosition.X == otherPosition.X && System.Math.Abs(matchPosition.Y - otherPosition.Y) == 1) || (matchPosition.Y == otherPosition.Y && System.Math.Abs(matchPosition.X - otherPosition.X) == 1))
                    {
                        if (!toadd.Contains(other))
                        {
                            toadd.Add(other);
                            toReturn = true;
                        }
                    }
                }
            }

            foreach (var ss in toadd)
            {
                others.Remove(ss);
                matched.Add(ss);
            }

            if (toReturn)
            {
                return WillCauseMatchThree(matched, others, historyDepth);
            }
			
            // The threshold is a fixed 3, independent of Config.Length.
            return matched.Count >= 3;
        }

        public virtual int SymbolsAffectedCount()
        {
            // Equals the number of cells TryApplyToGrid fills.
            return Config.Length;
        }
    }
}
