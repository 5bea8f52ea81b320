using System;
using System.Collections.Generic;
using System.Linq;
using Collapsing;
using Engine;

namespace Example
{
    /// <summary>
    /// A game host's part: it builds a config, hands in a payout scalar, a limiter and a user,
    /// spins a few times and prints what came back.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var config = new CollapsingReelConfig
            {
                Name = "Example",
                Seed = 42,
                GridWidth = 6,
                GridHeight = 5,
                WeightedSymbols = new List<WeightedSymbolConfig>
                {
                    new WeightedSymbolConfig("Cherry", 10, false, 1, false, true),
                    new WeightedSymbolConfig("Lemon", 10, false, 2, false, true),
                    new WeightedSymbolConfig("Plum", 10, false, 3, false, true),
                    new WeightedSymbolConfig("Bell", 8, false, 4, false, true),
                    new WeightedSymbolConfig("Seven", 5, false, 5, false, true),
                    new WeightedSymbolConfig("Bar", 5, false, 6, false, true),
                },
                Payouts = new List<Payout>
                {
                    new Payout {MinMultiplier = 0, MaxMultiplier = 0, Weight = 40},
                    new Payout {MinMultiplier = 0.5, MaxMultiplier = 2, Weight = 40},
                    new Payout {MinMultiplier = 2, MaxMultiplier = 5, Weight = 20},
                    new Payout {MinMultiplier = 5, MaxMultiplier = 12, Weight = 5},
                },
                GridOperations = new List<GridOperationConfig>
                {
                    new GridOperationConfig
                    {
                        Name = "Match",
                        Length = 3,
                        Weight = 1,
                        ResourceGrant = new List<ResourceModifier> {new ResourceModifier {Name = "Credits", Amount = 1}},
                    },
                },
            };
            // MatchScores are paid per matched symbol by cascade level: three symbols at level 0
            // pay 3 × 0.1 = 0.3.
            var scalar = new PayPerCollapseSymbolPayoutScalar(new PayPerSymbolConfig {MatchScores = new List<double> {0.1, 0.2, 0.3, 0.5}});
            var game = new CollapsingReelGame(config, scalar, new CascadeLimiter(20));
            var user = new User {Credits = 100};
            var state = new MachineState();

            for (var spin = 1; spin <= 6; spin++)
            {
                // Snapshot the band counts first; the band this spin picked is then the key that
                // is new or whose count changed.
                var picked = state.Data.PayoutSelected.ToDictionary(p => p.Key, p => p.Value);
                var result = (CollapsingReelGameResult)game.Execute(state, user);
                // Credits grants are per unit of bet, so they are scaled by the bet to get credits
                // won.
                var won = result.ResourceGranted.Where(r => r.Name == "Credits").Sum(r => r.Count) * state.CreditsBet;
                // Each spin picks exactly one band, so the first new or changed key is this spin's
                // band.
                var band = state.Data.PayoutSelected.First(p => !picked.ContainsKey(p.Key) || picked[p.Key] != p.Value).Key;
                Console.WriteLine($"Spin {spin}: band {band}, won {won:0.##} credits, balance {user.Credits:0.##}");
                PrintBoard(result, config);
                var step = 1;
                // Each entry of OperationGraphResults is one cascade step, so all operations
                // inside it share a step number.
                foreach (var operations in result.OperationGraphResults)
                {
                    foreach (var operation in operations)
                    {
                        // An operation prints as ", (x, y)" for each of its cells, so it is
                        // appended straight after the label.
                        Console.WriteLine($"  step {step}: pays {operation.Result.Payout:0.##}, cells (x, y){operation}");
                    }

                    step++;
                }
            }
        }

        /// <summary>
        /// The first board: each column takes its first GridHeight symbols, from the bottom up.
        /// </summary>
        private static void PrintBoard(CollapsingReelGameResult result, CollapsingReelConfig config)
        {
            // y counts down so the top row prints first; y = 0 is the bottom of each column.
            for (var y = config.GridHeight - 1; y >= 0; y--)
            {
                Console.WriteLine("  " + string.Join(" ", result.ColumnSymbolQueue.Select(c => c.ElementAt(y).Config.Name.PadRight(6))));
            }
        }

        /// <summary>
        /// Lets a search try at most a given number of cascades.
        /// </summary>
        private class CascadeLimiter : IGridOperationLimiter
        {
            private readonly int maxCascades;
            private int cascades;

            public CascadeLimiter(int maxCascades)
            {
                this.maxCascades = maxCascades;
            }

            public void Start(LCG rand)
            {
                // Resetting here makes the limit apply to each search rather than to the game's
                // whole life.
                cascades = 0;
            }

            public bool ShouldStop(GridOperationNode node, Grid grid)
            {
                // This counts every check since Start, so with 20 the 21st call is the first to
                // stop.
                return ++cascades > maxCascades;
            }
        }
    }
}
