/*
 * Places a matched group whose starting symbol becomes a bomb, then chains further bombs through
 * empty cells reached by the bomb pattern. The chain runs for Config.CascadeLength steps, each
 * picking a random reachable empty symbol as the next bomb. Two payout estimates and the match
 * search run before any grid write, so every false return leaves the grid as it was. After
 * placement, the remaining reachable empties are marked for junk and a BombGridOperationResult
 * reports the bomb, fuse and blasted points.
 */
using Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Collapsing
{
    /// <summary>
    /// A match operation that also places bomb symbols, chains them through the bomb pattern
    /// and blasts the empty symbols they reach
    /// </summary>
    public class WildBombMatchNGridOperation : MatchNGridOperation
    {
        /// <summary>
        /// Its pattern gives offsets from a bomb to the cells it reaches, and it is the symbol
        /// placed at every bomb point.
        /// </summary>
        protected WeightedSymbolConfig BombSymbolConfig;

        internal WildBombMatchNGridOperation(GridOperationConfig config, WeightedSymbolConfig bombSymbol)
            : base(config)
        {
            BombSymbolConfig = bombSymbol;
        }

        /// <summary>
        /// Always returns a new empty list; this operation finds its symbols inside TryApplyToGrid
        /// instead.
        /// </summary>
        public override List<Symbol> GetMatches(Grid grid)
        {
            return new List<Symbol>();
        }

        public override bool TryApplyToGrid(double remainingPayout, double maxNegative, IPayoutScalar scalar, Grid grid, out GridOperationResult result)
        {

            // Stays null on every false return.
            result = null;
            if (DoesEstimatedPayoutExceedLimits(remainingPayout, maxNegative, scalar))
            {
                return false;
            }

            WeightedSymbolConfig selectedSymbolConfig = SelectSymbolConfigForMatchOperation();
            if (!TryGetMatchingSymbols(grid, selectedSymbolConfig, out var startingSymbol, out var selectedSymbols))
            {
                return false;
            }

            // The starting symbol becomes the first bomb, so only the rest of the match receives
            // the matched symbol as fuses.
            List<Symbol> fuseSymbols = selectedSymbols.ToList();
            fuseSymbols.Remove(startingSymbol);

            // Candidates are empty, in-grid cells within the pattern around the starting symbol,
            // excluding the match itself.
            List<Symbol> BlastableBombSymbols = GatherBombPattern(grid, startingSymbol, selectedSymbols, BombSymbolConfig.GetPattern());
            List<Symbol> BombPoints = new List<Symbol>() { startingSymbol };
            var BombClickOrder = new List<Symbol>();
            // Example: start yields candidates {A,B}; NextInt % 2 == 1 picks B, whose pattern
            // yields {A,C}. The list becomes A,A,C, then A,C after removing duplicates and bomb
            // points.
            for (int i = 0; i < Config.CascadeLength; i++)
            {
                // Fails if the chain runs dry before CascadeLength bombs are chosen; nothing has
                // been written to the grid yet.
                if (BlastableBombSymbols.Count == 0) //no symbols to blast
                {
                    return false;
                }
                Symbol bombSymbol = BlastableBombSymbols[Rand.NextInt() % BlastableBombSymbols.Count];
                List<Symbol> newBombSymbols = GatherBombPattern(grid, bombSymbol, selectedSymbols, BombSymbolConfig.GetPattern());
                BlastableBombSymbols.Remove(bombSymbol);
                BlastableBombSymbols.AddRange(newBombSymbols);
                BombClickOrder.Add(bombSymbol);
                BombPoints.Add(bombSymbol);
                //remove duplicates
                BlastableBombSymbols = BlastableBombSymbols.Distinct().ToList();
                // Keeps a cell reached by two bombs from being counted twice, and keeps a bomb
                // point from also being blasted.
                BlastableBombSymbols = BlastableBombSymbols.Where(s => !BombPoints.Contains(s)).ToList();
            }
            // Rechecks with the real blast size, now that the chain is known.
            if (DoesEstimatedPayoutFromBombExceedLimits(remainingPayout, maxNegative, scalar, selectedSymbols, BlastableBombSymbols))
            {
                return false;
            }

            // Grid writes begin only after every check has passed.
            foreach (var bombPoint in BombPoints)
            {
                PopulateBombSymbol(grid, bombPoint, BombSymbolConfig, selectedSymbolConfig);
            }
            PopulateMatchingSymbols(grid, fuseSymbols, selectedSymbolConfig);
            // Runs before the click order is appended at the later step, so bomb points are not
            // marked.
            MarkBlastedSymbols(grid, BlastableBombSymbols);
            // Fuses, bomb points and blasted cells together drive the total payout.
            var touchedSymbols = fuseSymbols.ToList();
            touchedSymbols.AddRange(BombPoints);
            touchedSymbols.AddRange(BlastableBombSymbols);

            GridOperationResult gor = new GridOperationResult();

            PopulatePayoutResult(gor, scalar, grid, touchedSymbols);

            // Appends the chained bombs in pick order, so BlastedPoints also lists them after the
            // blasted cells; the starting bomb is reported separately.
            BlastableBombSymbols.AddRange(BombClickOrder);
            // Each reported point carries its own single-symbol scaled payout, apart from the
            // total in Payout.
            result = new BombGridOperationResult()
            {
                GridPoints = gor.GridPoints,
                Payout = gor.Payout,
                ResourceGrants = gor.ResourceGrants,
                BombPoint = new GridPointResult(startingSymbol.X, startingSymbol.Y, scalar.GetScaledPayout(grid, new List<Symbol>() { startingSymbol }, this)),
                FusePoints = fuseSymbols.Select(c => new GridPointResult(c.X, c.Y, scalar.GetScaledPayout(grid, new List<Symbol>() { c }, this))).ToList(),
                BlastedPoints = BlastableBombSymbols.Select(c => new GridPointResult(c.X, c.Y, scalar.GetScaledPayout(grid, new List<Symbol>() { c }, this))).ToList()
            };
            return true;
        }

        /// <summary>
        /// Only symbols that are still empty are marked for junk.
        /// </summary>
        protected void MarkBlastedSymbols(Grid grid, List<Symbol> BlastedPoints)
        {
            foreach (var blasted in BlastedPoints)
            {
                if (blasted.isEmpty())
                {
                    blasted.MarkForJunk();
                }
            }
        }

        protected void PopulateBombSymbol(Grid grid, Symbol startingSymbol, WeightedSymbolConfig BombSymbolConfig, SymbolConfig selectedSymbolConfig)
        {
            // Places the bomb, then dirties its neighbours with the matched symbol's config.
            grid.PlaceSymbol(startingSymbol, BombSymbolConfig, true);
            grid.DirtyNeighbors(new Point(startingSymbol.X, startingSymbol.Y), selectedSymbolConfig);
        }

        /// <summary>
        /// Estimates from Config.Length plus the blast count. For example, with length 3 and 4
        /// blasted cells the estimate uses 7; with remaining 10, estimate 12 and maxNegative −2, 10
        /// − 12 = −2 ≤ −2, so it is rejected.
        /// </summary>
        protected bool DoesEstimatedPayoutFromBombExceedLimits(double remainingPayout, double maxNegative, IPayoutScalar scalar, List<Symbol> selectedSymbols, List<Symbol> BlastedPoints)
        {
            int estimatedCount = Config.Length;
            estimatedCount += BlastedPoints.Count;
            var estimatedPayout = scalar.GetEstimatedPayout(estimatedCount, this);

            return ((remainingPayout - estimatedPayout) <= maxNegative);
        }

        /// <summary>
        /// Counts the pattern positions of a single bomb, not the whole chain.
        /// </summary>
        public override int SymbolsAffectedCount()
        {
            return BombSymbolConfig.GetPattern().Positions.Count;
        }

        /// <summary>
        /// Applies each pattern offset to center and keeps, in pattern order, the cells that are in
        /// the grid, not in fuseSymbols and empty.
        /// </summary>
        protected List<Symbol> GatherBombPattern(Grid grid, Symbol center, List<Symbol> fuseSymbols, GridPattern pattern)
        {
            List<Symbol> results = new List<Symbol>();
            foreach (var point in pattern.Positions)
            {
                if (!grid.IsInGrid(new Point(center.X + point.X, center.Y + point.Y)))
                {
                    continue;
                }
                var outsideSymbol = grid.GetSymbolAt(center.X + point.X, center.Y + point.Y);
                if (fuseSymbols.Contains(outsideSymbol))
                {
                    continue;
                }
                if (!outsideSymbol.isEmpty())
                {
                    continue;
                }
                results.Add(outsideSymbol);
            }
            return results;
        }
    }
}
