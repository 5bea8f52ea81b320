/*
 * Builds collapsing games through the Spins helpers and checks what Execute does to credits,
 * results and the state's statistics. Most tests play several spins on one game and state, then
 * check each result against the Replay helper, which rebuilds the board from the result's column
 * queues. Spins.Config and Spins.Game are used in every test, so a change to how configs are built
 * or validated shows up across the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Collapsing;
using Engine;
using Xunit;

namespace Collapsing.Tests
{
    public class GameTests
    {
        [Fact]
        public void Execute_pays_inside_the_band_and_replays_to_a_board_with_no_match()
        {
            // The board is replayed as 6 columns by 5 rows with groups of 3 counting as a match;
            // the later replays here use the same size.
            var config = Spins.Config(7, Spins.Match());
            var game = Spins.Game(config);
            var state = new MachineState {CreditsBet = 2, BetResource = new Resource {Name = "Credits", Count = 2}};
            var user = new User {Credits = 500};
            var cascades = 0;
            for (var i = 0; i < 40; i++)
            {
                var before = user.Credits;
                Payout band;
                var result = Spins.Spin(game, state, user, out band);
                var won = Spins.CreditsWon(result);
                Spins.AssertPaysInBand(won, band);
                // The bet of 2 is taken and the win is paid times the bet: a win of 1.5 moves 500
                // credits to 501. The last argument compares to 9 decimal places.
                Assert.Equal(before - 2 + 2 * won, user.Credits, 9);
                Assert.Equal(Spins.Operations(result).Sum(o => o.Result.Payout), won, 9);
                // After every step is replayed, the final board must hold no group of 3 matching
                // cells.
                Assert.Empty(Replay.MatchedCells(Replay.Run(result, 6, 5, 3), 3));
                // A result with more than one step in OperationGraphResults means the board
                // collapsed and refilled at least once.
                cascades += result.OperationGraphResults.Count > 1 ? 1 : 0;
            }

            Assert.True(cascades > 0, "no spin cascaded");

            // A Match of length 4 goes through Run with length 4, so Run's own assertions about
            // winners, leftover matches and used-up queues are the check here.
            var longer = Spins.Game(Spins.Config(7, new GridOperationConfig {Name = "Match", Length = 4, Weight = 1, ResourceGrant = Spins.Credits()}));
            state = new MachineState();
            for (var i = 0; i < 20; i++)
            {
                Replay.Run((CollapsingReelGameResult)longer.Execute(state, user), 6, 5, 4);
            }
        }

        [Fact]
        public void Statistics_count_spins_nodes_operations_and_bands()
        {
            var game = Spins.Game(Spins.Config(3, Spins.Match()));
            var state = new MachineState();
            var user = new User {Credits = 100};
            for (var i = 0; i < 10; i++)
            {
                game.Execute(state, user);
            }

            Assert.True(state.Data.SpinsAttempted >= 10);
            Assert.True(state.Data.NodesExplored >= 10);
            // Each Execute records exactly one payout band and one node depth, so ten spins add up
            // to ten.
            Assert.Equal(10, state.Data.PayoutSelected.Values.Sum());
            Assert.Equal(10, state.Data.NodeDepthCount.Values.Sum());
            // Single() holds because the bank has one operation, so each dictionary has one key;
            // selected can never exceed attempted.
            Assert.True(state.Data.GridOperationsSelected.Values.Single() <= state.Data.GridOperationsAttempted.Values.Single());
            Assert.Equal(state.Data.PayoutSelected.Keys, state.Data.PayoutReturns.Keys);
        }

        [Fact]
        public void A_seed_repeats_the_same_spins()
        {
            // Each call builds a new game, state and user, so both calls start from the same
            // point; the string joins each result's text with the names of every queued symbol.
            Func<string> spins = () =>
            {
                var game = Spins.Game(Spins.Config(99, Spins.Match()));
                var state = new MachineState();
                var user = new User {Credits = 100};
                return string.Join("/", Enumerable.Range(0, 5).Select(i =>
                {
                    var result = (CollapsingReelGameResult)game.Execute(state, user);
                    return result + string.Concat(result.ColumnSymbolQueue.SelectMany(q => q).Select(s => s.Config.Name));
                }));
            };

            Assert.Equal(spins(), spins());
        }

        [Fact]
        public void The_bet_must_be_held()
        {
            var game = Spins.Game(Spins.Config(1, Spins.Match()));
            var state = new MachineState();
            var user = new User {Credits = 0.5};

            // With 0.5 credits the game refuses, and with 1 it accepts. Assert.Throws needs the
            // exact Exception type, not a subclass.
            Assert.False(game.CanExecute(state, user));
            Assert.Throws<Exception>(() => game.Execute(state, user));
            user.Credits = 1;
            Assert.True(game.CanExecute(state, user));
        }

        [Fact]
        public void A_junk_board_is_full_and_holds_no_match()
        {
            var columns = Spins.Game(Spins.Config(5, Spins.Match())).CreateJunkBoard();

            var board = new SymbolConfig[6, 5];
            for (var x = 0; x < 6; x++)
            {
                // Each column must hold 5 symbols, one per row, read bottom up into board[x, y].
                Assert.Equal(5, columns[x].Count);
                var y = 0;
                foreach (var symbol in columns[x])
                {
                    board[x, y++] = symbol.Config;
                }
            }

            Assert.Empty(Replay.MatchedCells(board, 3));
        }

        [Fact]
        public void Construction_fails_on_a_config_it_cannot_play()
        {
            // Four configs must fail: null, a null operation list, no weighted symbols, and an
            // operation name the game does not know.
            Assert.Throws<Exception>(() => Spins.Game(null));
            var noOperations = Spins.Config(1);
            noOperations.GridOperations = null;
            Assert.Throws<Exception>(() => Spins.Game(noOperations));
            var noSymbols = Spins.Config(1, Spins.Match());
            noSymbols.WeightedSymbols.Clear();
            Assert.Throws<Exception>(() => Spins.Game(noSymbols));
            var unknown = Spins.Config(1, new GridOperationConfig {Name = "Unknown", Length = 3, Weight = 1});
            Assert.Throws<Exception>(() => Spins.Game(unknown));
        }

        [Fact]
        public void A_limiter_that_stops_every_cascade_leaves_dead_spins()
        {
            var limiter = new Spins.Limiter(true);
            var game = Spins.Game(Spins.Config(2, Spins.Match()), limiter);
            var state = new MachineState();
            var user = new User {Credits = 100};
            for (var i = 0; i < 5; i++)
            {
                var result = (CollapsingReelGameResult)game.Execute(state, user);
                Assert.Empty(result.ResourceGranted);
            }

            // The limiter counts one start per Execute, five in all, and none of those spins
            // grants anything.
            Assert.Equal(5, limiter.Starts);
        }

        [Fact]
        public void A_result_reads_as_its_operations_and_their_cells()
        {
            var result = Spins.SpinUntil(Spins.Game(Spins.Config(4, Spins.Match())), new MachineState(), r => r.ResourceGranted.Count > 0);
            var operation = Spins.Operations(result).First();

            var cells = operation.Result.GridPoints.Select(p => (Point)p).ToList();
            Assert.Equal(cells, operation.WinningSymbols);
            // ToString lists the cells as ", (x, y)" each: cells (1, 2) and (1, 3) give ", (1, 2),
            // (1, 3)".
            Assert.Equal(string.Concat(cells.Select(p => $", ({p.X}, {p.Y})")), operation.ToString());
            Assert.Contains(operation.ToString(), result.ToString());
            Assert.Equal(operation.Result.Payout, operation.Payouts.Single(p => p.Name == "Credits").Count);
        }
    }
}
