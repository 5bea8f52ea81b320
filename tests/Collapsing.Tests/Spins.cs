/*
 * Builds a small test machine in code and drives it. There is a seeded 6 by 5 reel config with
 * five symbols and three payout bands, and a game with a per-symbol scalar and a switchable
 * limiter. Helpers spin the game, recover the band each spin picked, and check that the credits
 * won fall inside that band. SpinUntil calls Spin and AssertPaysInBand on each try until a
 * condition holds.
 */
using System.Collections.Generic;
using System.Linq;
using Collapsing;
using Engine;

namespace Collapsing.Tests
{
    /// <summary>
    /// The caller's part: configs built in code, a limiter, and a spin with what it picked.
    /// </summary>
    public static class Spins
    {
        public static CollapsingReelConfig Config(uint seed, params GridOperationConfig[] operations)
        {
            // Only the seed and the operation list vary between callers. The bands are a zero band
            // weighted 1 and two paying bands weighted 2 each.
            return new CollapsingReelConfig
            {
                Name = "Test",
                Seed = seed,
                GridWidth = 6,
                GridHeight = 5,
                WeightedSymbols = new List<WeightedSymbolConfig>
                {
                    new WeightedSymbolConfig("A", 10, false, 1, false, true),
                    new WeightedSymbolConfig("B", 10, false, 2, false, true),
                    new WeightedSymbolConfig("C", 10, false, 3, false, true),
                    new WeightedSymbolConfig("D", 10, false, 4, false, true),
                    new WeightedSymbolConfig("E", 10, false, 5, false, true),
                },
                Payouts = new List<Payout>
                {
                    new Payout {MinMultiplier = 0, MaxMultiplier = 0, Weight = 1},
                    new Payout {MinMultiplier = 0.5, MaxMultiplier = 2, Weight = 2},
                    new Payout {MinMultiplier = 2, MaxMultiplier = 6, Weight = 2},
                },
                GridOperations = operations.ToList(),
            };
        }

        public static GridOperationConfig Match(int weight = 1)
        {
            // Grants one Credits unit, the resource that CreditsWon sums and that the scalar tests
            // estimate.
            return new GridOperationConfig {Name = "Match", Length = 3, Weight = weight, ResourceGrant = Credits()};
        }

        public static List<ResourceModifier> Credits()
        {
            return new List<ResourceModifier> {new ResourceModifier {Name = "Credits", Amount = 1}};
        }

        public static CollapsingReelGame Game(CollapsingReelConfig config, IGridOperationLimiter limiter = null)
        {
            // This scalar has four scores, where RuleTests builds its own with three. When no
            // limiter is given, the game gets one whose ShouldStop is always false.
            var scalar = new PayPerCollapseSymbolPayoutScalar(new PayPerSymbolConfig {MatchScores = new List<double> {0.1, 0.2, 0.3, 0.5}});
            return new CollapsingReelGame(config, scalar, limiter ?? new Limiter(false));
        }

        /// <summary>
        /// Spins once and returns the result with the band the spin picked.
        /// </summary>
        public static CollapsingReelGameResult Spin(CollapsingReelGame game, MachineState state, User user, out Payout band)
        {
            // Copies the selection counts before executing, because the same dictionary is read
            // again afterwards to find what changed.
            var before = state.Data.PayoutSelected.ToDictionary(p => p.Key, p => p.Value);
            var result = (CollapsingReelGameResult)game.Execute(state, user);
            // The band is the one key that is new or whose value changed. Single throws if the
            // spin touched no band or more than one.
            band = state.Data.PayoutSelected.Single(p => !before.ContainsKey(p.Key) || before[p.Key] != p.Value).Key;
            return result;
        }

        /// <summary>
        /// Spins until a result meets the condition, and fails after a hundred spins. Every spin
        /// pays inside its band or is a dead spin.
        /// </summary>
        public static CollapsingReelGameResult SpinUntil(CollapsingReelGame game, MachineState state, System.Func<CollapsingReelGameResult, bool> condition)
        {
            // One user with 1000 credits is shared by every try, so its balance carries over from
            // spin to spin.
            var user = new User {Credits = 1000};
            for (var i = 0; i < 100; i++)
            {
                Payout band;
                var result = Spin(game, state, user, out band);
                // The band check runs before the condition, so a spin outside its band fails the
                // test even if it would have matched.
                AssertPaysInBand(CreditsWon(result), band);
                if (condition(result))
                {
                    return result;
                }
            }

            throw new Xunit.Sdk.XunitException("no spin met the condition");
        }

        public static IEnumerable<GridOperationWithResults> Operations(CollapsingReelGameResult result)
        {
            return result.OperationGraphResults.SelectMany(step => step);
        }

        /// <summary>
        /// A spin pays inside the band it picked, or nothing when its search failed.
        /// </summary>
        public static void AssertPaysInBand(double won, Payout band)
        {
            // A win of 0 passes for any band. Otherwise 1e-9 of slack absorbs rounding, so
            // 2.0000000005 still fits the 0.5 to 2 band.
            Xunit.Assert.True(won == 0 || (won >= band.MinMultiplier - 1e-9 && won <= band.MaxMultiplier + 1e-9), $"{won} outside {band}");
        }

        public static double CreditsWon(CollapsingReelGameResult result)
        {
            // Grants under any other name, such as Gems, add nothing.
            return result.ResourceGranted.Where(r => r.Name == "Credits").Sum(r => r.Count);
        }

        public class Limiter : IGridOperationLimiter
        {
            public Limiter(bool stop)
            {
                Stop = stop;
            }

            public bool Stop { get; set; }

            /// <summary>
            /// Counts calls to Start; the generator passed in is ignored.
            /// </summary>
            public int Starts { get; private set; }

            public void Start(LCG rand)
            {
                Starts++;
            }

            public bool ShouldStop(GridOperationNode node, Grid grid)
            {
                // Returns the flag whatever the node and grid, so flipping Stop during a test
                // changes the answers that follow.
                return Stop;
            }
        }
    }
}
