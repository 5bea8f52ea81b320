/*
 * Finds cells whose symbol name equals SymbolToMatch, ignoring case, and tries each one as the
 * start of a walk through adjacent empty cells until a walk reaches the required length. On
 * success, a replacement config is drawn by weight from the non-special WeightedSymbols that match
 * the starting symbol's config and are not dirty for any matched symbol. The other matched symbols
 * are filled with that config, and if the old config has a pattern type, its pattern cells are
 * added as blasted. The result splits the grid points into fuse, blasted and bomb points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Collapsing {
    public class MatchWithTransformGridOperation : WildBombMatchNGridOperation {
        public MatchWithTransformGridOperation(MatchWithTransformConfig config)
            : base(config, null) {
            TransformConfig = config;
            // Checked here because FindTransformedSymbols calls ToLower on this value, which would
            // throw on null.
            if (String.IsNullOrEmpty(TransformConfig.SymbolToMatch)) {
                throw new Exception("SymbolToMatch must not be empty");
            }
        }

        private MatchWithTransformConfig TransformConfig { get; set; }

        public override bool TryApplyToGrid(double remainingPayout, double maxNegative, IPayoutScalar scalar, Grid grid, out GridOperationResult result) {
            result = null;

            // find the symbols we can start from...
            List<Symbol> possibleMatches = FindTransformedSymbols(grid);
            // Null means no cell holds the target symbol, so the operation cannot apply.
            if (possibleMatches == null)
                return false;

            // try to walk away from each starting point in turn
            Stack<Symbol> alreadyVisited = new Stack<Symbol>();
            Symbol selectedStartingSymbol = null;

            // Candidates are tried in the order FindTransformedSymbols returns them: top row
            // first, then left to right. The loop stops at the first walk that succeeds, which
            // leaves selectedStartingSymbol on that candidate.
            while (possibleMatches.Count > 0) {
                // pick starting point
                selectedStartingSymbol = possibleMatches[0];
                possibleMatches.RemoveAt(0);

                // push our starting point into the visited stack...
                alreadyVisited.Push(selectedStartingSymbol);

                // execute a new walk...
                List<Symbol> visited = new List<Symbol>();
                visited.Add(selectedStartingSymbol);

                Point newStartPoint = new Point(selectedStartingSymbol.X, selectedStartingSymbol.Y);
                List<Symbol> neighbors = grid.GetAdjacentEmptySymbolsSafeForSymbol(newStartPoint, selectedStartingSymbol.CurrentSymbolConfig);

                // The stack is shared across candidates and is what the length check below reads,
                // so it is popped back after each failed walk.
                if (Walk(neighbors, alreadyVisited, visited, grid, TransformConfig.Length, newStartPoint, selectedStartingSymbol.CurrentSymbolConfig)) {
                    break;
                }

                // match failed...backtrack up
                alreadyVisited.Pop();
            }

            // if we didn't get enough matches, bail...
            if (alreadyVisited.Count != Config.Length) {
                return false;
            }

            // we are a fusable win!
            List<Symbol> winningSymbols = alreadyVisited.ToList<Symbol>();

            // figure out the symbol we would BECOME if we're fusable...
            IEnumerable<WeightedSymbolConfig> possibleSymbols =
                WeightedSymbols.Where(s => s.Matches(selectedStartingSymbol.CurrentSymbolConfig)
                                        && IsConfigAllowedInDirtySymbols(s, winningSymbols)
                                        && s.IsSpecial == false);

            WeightedTable<WeightedSymbolConfig> possibleSymbolTable = new WeightedTable<WeightedSymbolConfig>(s => s.Weight, possibleSymbols);
            // A zero total means there is no eligible replacement; returning here also keeps the
            // modulo below from dividing by zero.
            if (possibleSymbolTable.Sum == 0) {
                return false;
            }

            // Example: with weights summing to 10, a random value of 27 gives 27 % 10 = 7, and the
            // table picks the entry covering position 7.
            WeightedSymbolConfig transformsInto = possibleSymbolTable.Select(Rand.NextInt() % possibleSymbolTable.Sum);
            // Captured before the grid is changed, so the pattern check below reads the config the
            // starting symbol had when it matched.
            SymbolConfig oldConfig = selectedStartingSymbol.CurrentSymbolConfig;

            // matches are the ones that are *not* the initially selected one...
            List<Symbol> fuseSymbols = winningSymbols.Where(s => s != selectedStartingSymbol).ToList<Symbol>();

            // before we start mutating things, mark our central point as dirty...
            grid.DirtyNeighbors(new Point(selectedStartingSymbol.X, selectedStartingSymbol.Y), transformsInto);

            PopulateMatchingSymbols(grid, fuseSymbols, transformsInto);
            selectedStartingSymbol.TransformHistory.Clear();

            BombGridOperationResult bombResult = new BombGridOperationResult();

            List<Symbol> blastedSymbols = null;
            if (!String.IsNullOrEmpty(oldConfig.PatternType)) {
                var pattern = oldConfig.GetPattern();
                blastedSymbols = GatherBombPattern(grid, selectedStartingSymbol, new List<Symbol>(), pattern);
                winningSymbols.AddRange(blastedSymbols);
                MarkBlastedSymbols(grid, blastedSymbols);
            }

            PopulatePayoutResult(bombResult, scalar, grid, winningSymbols);

            // Grid points are tied back to symbols by equal X and Y, so only points at blasted
            // cells land in BlastedPoints.
            if (blastedSymbols != null) bombResult.BlastedPoints = bombResult.GridPoints.Where(p => blastedSymbols.FirstOrDefault(s => s.X == p.X && s.Y == p.Y) != null).ToList();

            bombResult.FusePoints = bombResult.GridPoints.Where(p => fuseSymbols.FirstOrDefault(s => s.X == p.X && s.Y == p.Y) != null).ToList();
            // Stays null if no grid point sits at the starting symbol's position.
            bombResult.BombPoint = bombResult.GridPoints.FirstOrDefault(p => p.X == selectedStartingSymbol.X && p.Y == selectedStartingSymbol.Y);

            result = bombResult;
            return true;
        }

        /// <summary>
        /// Returns false for a null config or a null or empty list; otherwise it returns true only
        /// if no symbol reports itself dirty for the config.
        /// </summary>
        private bool IsConfigAllowedInDirtySymbols(SymbolConfig config, List<Symbol> symbols) {
            if (config == null || symbols == null || symbols.Count == 0) {
                return false;
            }
            foreach (Symbol s in symbols) {
                if (s.IsDirty(config)) {
                    return false;
                }
            }
            return true;
        }

        private List<Symbol> FindTransformedSymbols(Grid grid) {
            // Both sides are lowercased, so the name comparison ignores case.
            string search = TransformConfig.SymbolToMatch.ToLower();

            Symbol possibleMatch = null;

            List<Symbol> possibleMatches = new List<Symbol>();

            for (int y = 0; y < grid.Height; y++) {
                for (int x = 0; x < grid.Width; x++) {
                    possibleMatch = grid.GetSymbolAt(x, y);
                    if (possibleMatch != null && possibleMatch.CurrentSymbolConfig != null) {
                        if (possibleMatch.CurrentSymbolConfig.Name.ToLower() == search) {
                            possibleMatches.Add(grid.Cells[x, y].Symbol);
                        }
                    }
                }
            }

            // Returns null instead of an empty list to signal no candidates, which the caller
            // checks for.
            if (possibleMatches.Count == 0) {
                return null;
            }

            return possibleMatches;
        }

    }
}
