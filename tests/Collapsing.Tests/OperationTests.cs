/*
 * Checks the special operations (bomb match, splatter scatter, transform with fuse, and cell
 * buffs) by spinning until one of them appears. Each test then reads that operation's result
 * fields and, where it can, replays the whole spin. FuseFromStandingSymbol serves the two fuse
 * tests: it keeps only a fuse that starts on a cell that already showed the symbol when its step
 * began.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Collapsing;
using Engine;
using Xunit;

namespace Collapsing.Tests
{
    public class OperationTests
    {
        [Fact]
        public void A_bomb_match_blasts_the_empty_cells_in_reach_and_they_leave_with_the_winners()
        {
            var config = Spins.Config(9, Spins.Match(), new GridOperationConfig
            {
                Name = "BombMatch", Length = 3, CascadeLength = 1, SpecialSymbol = "Bomb", Weight = 2, ResourceGrant = Spins.Credits(),
            });
            // The bomb gets the SmallT pattern; the constructor's other arguments are passed as
            // they stand.
            config.WeightedSymbols.Add(new WeightedSymbolConfig("Bomb", 1, true, 0, true, false) {PatternType = "SmallT"});
            var result = Spins.SpinUntil(Spins.Game(config), new MachineState(), r => Spins.Operations(r).Any(o => o.Operation is WildBombMatchNGridOperation));

            var bomb = (BombGridOperationResult)Spins.Operations(result).First(o => o.Operation is WildBombMatchNGridOperation).Result;
            Assert.NotNull(bomb.BombPoint);
            Assert.Equal(2, bomb.FusePoints.Count);
            Assert.NotEmpty(bomb.BlastedPoints);
            // Every blasted cell must also be one of the operation's GridPoints, so blasted cells
            // leave along with the winners.
            Assert.Subset(new HashSet<Point>(bomb.GridPoints.ToPoints()), new HashSet<Point>(bomb.BlastedPoints.ToPoints()));
            var bombs = new[] {bomb.BombPoint, bomb.BlastedPoints.Last()};
            // Each blasted cell must lie within one orthogonal step of the bomb or of the last
            // blasted cell: with the bomb at (2, 2), (2, 3) passes.
            Assert.All(bomb.BlastedPoints, p => Assert.Contains(bombs, b => Math.Abs(p.X - b.X) + Math.Abs(p.Y - b.Y) <= 1));
            Assert.Empty(Replay.MatchedCells(Replay.Run(result, 6, 5, 3), 3));

            config.GridOperations[1].SpecialSymbol = "Nothing";
            // Once the bomb match names a special symbol that no weighted symbol has, building the
            // game must throw; ThrowsAny accepts any exception type.
            Assert.ThrowsAny<Exception>(() => Spins.Game(config));
        }

        [Fact]
        public void A_splatter_scatters_tbombs_that_a_later_step_fuses_from()
        {
            var config = Spins.Config(13, Spins.Match(), new GridOperationConfig {Name = "SplatterScatter", Length = 2, Weight = 1},
                new MatchWithTransformConfig {Name = "Fuse", SymbolToMatch = "Tbomb", Length = 3, Weight = 2, ResourceGrant = Spins.Credits()});

            var fusedFromStanding = FuseFromStandingSymbol(config, "Tbomb");

            // The fuse matched 3 cells, its Length, including the one that already showed Tbomb.
            Assert.Equal(3, fusedFromStanding.GridPoints.Count);
        }

        [Fact]
        public void A_transform_turns_cells_whose_blast_pattern_fires_when_fused()
        {
            var config = Spins.Config(11, Spins.Match(), new TransformConfig {Name = "Transform", Length = 1, SpecialSymbol = "Star", Weight = 1},
                new MatchWithTransformConfig {Name = "Fuse", SymbolToMatch = "Star", Length = 3, Weight = 2, ResourceGrant = Spins.Credits()});
            config.WeightedSymbols.Add(new WeightedSymbolConfig("Star", 1, false, 1, true, false) {PatternType = "SmallSquare"});

            var fused = FuseFromStandingSymbol(config, "Star");

            // The Star's SmallSquare pattern must blast cells when the fuse fires, and the fuse
            // must have 2 fuse points.
            Assert.NotEmpty(fused.BlastedPoints);
            Assert.Equal(2, fused.FusePoints.Count);
            // A fuse config that names no SymbolToMatch must fail construction.
            Assert.Throws<Exception>(() => Spins.Game(Spins.Config(1, new MatchWithTransformConfig {Name = "Fuse", Length = 3, Weight = 1})));
        }

        /// <summary>
        /// Spins until a fuse starts from a cell that showed the symbol as its step began, that is,
        /// one turned at an earlier step, and checks the whole spin by replaying it.
        /// </summary>
        private static BombGridOperationResult FuseFromStandingSymbol(CollapsingReelConfig config, string symbol)
        {
            BombGridOperationResult found = null;
            Spins.SpinUntil(Spins.Game(config), new MachineState(), result =>
            {
                var end = Replay.Run(result, 6, 5, 3, (operation, stepStart) =>
                {
                    var fuse = operation.Result as BombGridOperationResult;
                    // stepStart is copied before the step's operations run, so a cell turned
                    // within the same step does not count. Because of the && order, the cast
                    // result is only dereferenced for a MatchWithTransform operation.
                    if (operation.Operation is MatchWithTransformGridOperation && stepStart[fuse.BombPoint.X, fuse.BombPoint.Y].Name == symbol)
                    {
                        found = fuse;
                    }
                });
                // Every spin tried must replay to a board with no match, not only the spin that is
                // kept.
                Assert.Empty(Replay.MatchedCells(end, 3));
                return found != null;
            });
            return found;
        }

        [Fact]
        public void Cell_buffs_are_placed_on_the_pattern_carried_between_spins_and_expire()
        {
            var buffs = new CellBuffOperationConfig {Name = "Buff", Length = 3, Weight = 1, BuffSpins = 3, ResourceGrant = Spins.Credits()};
            var limiter = new Spins.Limiter(false);
            var game = Spins.Game(Spins.Config(15, Spins.Match(), buffs), limiter);
            var state = new MachineState();

            var result = Spins.SpinUntil(game, state, r => Spins.Operations(r).Any(o => o.Operation is CellBuffGridOperation));
            var start = Spins.Operations(result).Last(o => o.Operation is CellBuffGridOperation).Result.GridPoints.Last();
            var buffed = state.Buffs.Buffs.Select(b => b.Position).ToList();
            // The default pattern marks the start cell, the opposite edge of its row and the
            // opposite edge of its column: a start at (3, 0) gives (3, 0), (0, 0) and (3, 4).
            Assert.Contains(new Point(start.X, start.Y), buffed);
            Assert.Contains(new Point(start.X == 0 ? 5 : 0, start.Y), buffed);
            Assert.Contains(new Point(start.X, start.Y == 0 ? 4 : 0), buffed);

            // With weight 0 no new buffs are placed, so the next spins only age the existing ones.
            game.OperationBank.OfType<CellBuffGridOperation>().Single().Weight = 0;
            var user = new User {Credits = 10};
            // The first spin after placement expires nothing and leaves the positions unchanged.
            Assert.Empty(((CollapsingReelGameResult)game.Execute(state, user)).ExpiredBuffs);
            Assert.Equal(buffed, state.Buffs.Buffs.Select(b => b.Position));
            limiter.Stop = true;
            var expired = ((CollapsingReelGameResult)game.Execute(state, user)).ExpiredBuffs;
            // The second spin after placement expires every buff, in the order they were placed,
            // and leaves the state empty.
            Assert.Equal(buffed, expired.Select(b => b.Position));
            Assert.Empty(state.Buffs.Buffs);

            // A pattern of the single point (0, 0) places one buff, on the operation's last grid
            // point.
            buffs.Pattern = GridPattern.FromPoints(new List<Point> {new Point(0, 0)});
            game = Spins.Game(Spins.Config(15, Spins.Match(), buffs));
            state = new MachineState();
            result = Spins.SpinUntil(game, state, r => Spins.Operations(r).Any(o => o.Operation is CellBuffGridOperation));
            start = Spins.Operations(result).Last(o => o.Operation is CellBuffGridOperation).Result.GridPoints.Last();
            Assert.Equal(new Point(start.X, start.Y), state.Buffs.Buffs.Single().Position);
        }
    }
}
