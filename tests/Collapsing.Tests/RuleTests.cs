/*
 * Checks three building blocks in isolation: selecting from a weighted table by position, the
 * per-symbol payout scalar as nodes are added and rolled back, and grid patterns read as offsets
 * from a center.
 */
using System.Collections.Generic;
using System.Linq;
using Collapsing;
using Engine;
using Xunit;

namespace Collapsing.Tests
{
    public class RuleTests
    {
        [Fact]
        public void A_weighted_table_picks_by_position_within_the_weights()
        {
            // Weights are 3, 0 and 1, so positions 0 to 2 land on "three" and position 3 on "one",
            // while the zero-weight "none" owns no position.
            var table = new WeightedTable<string>(s => s == "three" ? 3 : s == "one" ? 1 : 0, new[] {"three", "none", "one"});

            Assert.Equal(4, table.Sum);
            Assert.Equal(new[] {"three", "three", "three", "one"}, Enumerable.Range(0, 4).Select(table.Select));
        }

        [Fact]
        public void The_scalar_pays_per_symbol_by_cascade_level()
        {
            var scalar = new PayPerCollapseSymbolPayoutScalar(new PayPerSymbolConfig {MatchScores = new List<double> {0.1, 0.2, 0.5}});
            var operation = Spins.Game(Spins.Config(1, Spins.Match())).OperationBank.Single();
            scalar.ResetPayoutState();

            // The last argument is the precision in decimal digits; three symbols at level zero
            // pay 3 × 0.1.
            Assert.Equal(0.3, scalar.GetEstimatedPayout(3, operation), 9);
            scalar.NotifyNodeAdded(null);
            Assert.Equal(0.6, scalar.GetEstimatedPayout(3, operation), 9);
            scalar.NotifyNodeAdded(null);
            scalar.NotifyNodeAdded(null);
            // After three added nodes the estimate uses the last score, 3 × 0.5 = 1.5.
            Assert.Equal(1.5, scalar.GetEstimatedPayout(3, operation), 9);
            scalar.NotifyNodeRollback(null);
            scalar.NotifyNodeRollback(null);
            Assert.Equal(2, scalar.GetCurrentPayoutState());

            // Renaming the operation's grant away from Credits drops the estimate for the same
            // three symbols to zero.
            operation.ResourceGrant.Single().Name = "Gems";
            Assert.Equal(0, scalar.GetEstimatedPayout(3, operation));
        }

        [Fact]
        public void Patterns_are_offsets_from_their_center()
        {
            // The 1 marks the center, and each non-zero cell becomes its (column, row) minus the
            // center's, so the 2 above it gives (0, -1).
            var pattern = GridPattern.FromArray(new[,] {{0, 2, 0}, {2, 1, 0}, {0, 0, 0}});
            Assert.Equal(new[] {new Point(-1, 0), new Point(0, -1), new Point(0, 0)}, pattern.Positions);

            // Fills the static Patterns table, which the lookups below read.
            GridPattern.InitPatternsForGrid(6, 5);
            Assert.Equal(9, GridPattern.Patterns["SmallSquare"].Positions.Count);
            Assert.Equal(25, GridPattern.Patterns["TwoSquare"].Positions.Count);
            Assert.Equal(2 * 5 + 2 * 4, GridPattern.Patterns["FullT"].Positions.Count);
            Assert.DoesNotContain(new Point(0, 0), GridPattern.Patterns["FullX"].Positions);
            Assert.Contains(new Point(-2, 2), GridPattern.Patterns["FullX"].Positions);
        }
    }
}
