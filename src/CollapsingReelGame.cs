/*
 * Generates one spin of a collapsing-reel game whose payout was picked before its grid was built.
 * Execute deducts the bet, draws a weighted Payout and then calls CreateResultForPayout. That
 * method asks GetResultSequence and TraverseNodes for a chain of GridOperationNodes whose combined
 * score lands between the payout's minimum and maximum multiplier. It then merges each selected
 * operation's payouts and fills the columns with junk symbols through SymbolQueue. ApplyResources
 * then credits the user. One LCG, seeded in the constructor, is shared by every operation, node
 * and symbol queue, and every step records statistics in machineState.Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Collapsing
{
    public class CollapsingReelGame : IMachineGame
    {
        /// <summary>
        /// Built once in the constructor with one operation per configured GridOperationConfig, in
        /// configuration order; every entry shares this game's Rand and weighted symbols.
        /// </summary>
        public List<IGridOperation> OperationBank;

        /// <summary>
        /// A remaining payout at or below this value counts as fully paid, which absorbs
        /// floating-point rounding when multiplier scores are subtracted.
        /// </summary>
        private const double ZeroTolerance = 1e-05;

        static CollapsingReelGame()
        {
            CollapsingReelConfig reelConfig = new CollapsingReelConfig();
            WeightedSymbolConfig weightedSymbol = new WeightedSymbolConfig();
            Payout payout = new Payout();
            PayPerSymbolConfig payPerSymbol = new PayPerSymbolConfig();
            GridOperationConfig operationConfig = new GridOperationConfig();
            ResourceModifier resourceModifier = new ResourceModifier();
            List<GridOperationConfig> operationConfigs = new List<GridOperationConfig>();
        }

        public CollapsingReelGame(CollapsingReelConfig config, IPayoutScalar payoutScalar, IGridOperationLimiter operationLimiter)
        {
            // The checks cover only the config itself, its operation list and its symbol list; the
            // payout scalar and limiter are stored without a null check.
            if (config == null)
            {
                throw new Exception("Invalid CollapsingReelConfig");
            }

            if (config.GridOperations == null)
            {
                throw new Exception("You forgot to configure grid operations!");
            }

            if (config.WeightedSymbols == null || config.WeightedSymbols.Count == 0)
            {
                throw new Exception("You forgot to add weighted symbols!");
            }

            Config = config;
            PayoutScalar = payoutScalar;
            OperationLimiter = operationLimiter;

            // A seed of zero means "unseeded", so a seed is drawn from System.Random; any other
            // value makes spins repeatable for the same sequence of calls.
            if (config.Seed != 0)
            {
                Rand = new LCG(config.Seed);
            }
            else
            {
                Rand = new LCG(Convert.ToUInt32(new System.Random().Next()));
            }

            DefaultGrid = Grid.FromMask(config.GridWidth, config.GridHeight, config.GridMask);
            // Patterns must be built before the factory loop, because the default CellBuff pattern
            // reads GridPattern.Patterns["FullT"].
            GridPattern.InitPatternsForGrid(config.GridWidth, config.GridHeight);

            OperationBank = new List<IGridOperation>();
            foreach (var gridOperationConfig in Config.GridOperations)
            {
                var gridOperation = GridOperationFactory(gridOperationConfig);
                if (gridOperation != null)
                {
                    gridOperation.Rand = Rand;
                    gridOperation.WeightedSymbols = Config.WeightedSymbols;
                    OperationBank.Add(gridOperation);
                }
                else
                {
                    // An unrecognised operation config aborts construction rather than being
                    // skipped.
                    throw new Exception("Grid operation not found in factory: " + gridOperationConfig.Name);
                }
            }
        }

        public CollapsingReelConfig Config { get; private set; }
        public IPayoutScalar PayoutScalar { get; set; }
        public IGridOperationLimiter OperationLimiter { get; set; }
        public Grid DefaultGrid { get; private set; }

        private LCG Rand { get; set; }

        public bool CanExecute(MachineState machineState, User user)
        {
            var betResource = machineState.BetResource;
            // True when the user's balance of the bet resource is at least the bet count; an
            // exactly equal balance is enough.
            return user.GetResource(betResource.Name).Count >= betResource.Count;
        }

        private void SinkBetCost(MachineState machineState, User user)
        {
            var betResource = machineState.BetResource;
            double creditsNow = user.GetResource(betResource.Name).Count;
            if (creditsNow < betResource.Count)
            {
                throw new Exception(
                    $"Tried to execute with invalid amount of resource: {betResource.Name} {betResource.Count}.");
            }

            // The new balance is written back as an absolute value, e.g. 50 held with a bet of 10
            // leaves 40.
            user.SetResource(betResource.Name, creditsNow - machineState.BetResource.Count);
        }

        public Queue<Symbol>[] CreateJunkBoard()
        {
            // A zero-to-zero payout range asks the generator for a board that pays nothing, and a
            // fresh MachineState keeps this from touching the live machine's statistics and buffs;
            // only the column symbol queues are returned.
            var junkResult = CreateResultForPayout(new Payout {MaxMultiplier = 0, MinMultiplier = 0}, new MachineState());
            return junkResult.ColumnSymbolQueue;
        }

        public IGameResult Execute(MachineState machineState, User user)
        {
            // The bet is deducted before any result is generated.
            SinkBetCost(machineState, user);

            var start = DateTime.Now;
            var payout = PickPayoutResult();
            var outResult = CreateResultForPayout(payout, machineState);
            int gen = 0;
            while (outResult == null || outResult.ColumnSymbolQueue == null && gen < 10)
            {
                gen++;
                outResult = CreateResultForPayout(payout, machineState);
            }

            if (outResult.ColumnSymbolQueue == null)
            {
                throw new Exception("Can't find results exception");
            }

            ApplyResources(outResult, machineState, user);
            // Generation time, measured from before the payout draw, is accumulated per payout so
            // slow payout tiers can be spotted.
            machineState.Data.PayoutTimeToGenerate.Increment(payout, (DateTime.Now - start).TotalMilliseconds);
            return outResult;
        }

        private void ApplyResources(CollapsingReelGameResult result, MachineState machineState, User user)
        {
            // A null or empty grant list leaves the user unchanged.
            if (result.ResourceGranted == null || result.ResourceGranted.Count == 0) return;

            //For each resource granted, the is name, amount.
            //apply the amount to the user.
            var creditResource = result.ResourceGranted.FirstOrDefault(r => r.Name.ToLower() == "credits");
            if (creditResource != null)
            {
                // The credits grant is a multiplier of the credits bet rather than an amount, e.g.
                // a bet of 10 with a count of 4.5 adds 45; the name match ignores case.
                user.Credits += (machineState.CreditsBet * creditResource.Count);
            }

            // Every other granted resource is passed on as an absolute amount.
            var allResources = result.ResourceGranted
                .Where(r => r != creditResource)
                .ToList();

            if (allResources.Count() > 0)
            {
                user.UpdateResources(allResources);
            }
        }

        private Payout PickPayoutResult()
        {
            var wt = new WeightedTable<Payout>(p => p.Weight, Config.Payouts);
            // The random integer is reduced modulo the weight total to index into the weighted
            // table, so a payout with twice the weight is drawn about twice as often.
            return wt.Select(Rand.NextInt() % wt.Sum);
        }

        private CollapsingReelGameResult CreateResultForPayout(Payout payout, MachineState machineState)
        {
            // Up to ten generation attempts are made, and every attempt counts toward
            // SpinsAttempted and PayoutAttempted.
            for (int x = 0; x < 10; x++)
            {
                machineState.Data.SpinsAttempted++;
                machineState.Data.PayoutAttempted.Increment(payout, 1);
                // The scalar's state is reset before each attempt so an abandoned attempt cannot
                // influence the next one.
                PayoutScalar.ResetPayoutState();

                var result = new CollapsingReelGameResult();
                result.BetResource = new Resource
                {
                    Name = machineState.BetResource.Name,
                    Count = machineState.BetResource.Count,
                };

                result.CreditResultScalar = machineState.CreditsBet;
                result.ResourceGranted = new List<Resource>();
                var nodeStack = GetResultSequence(machineState, payout);
                if (nodeStack == null)
                {
                    return null;
                }

                Queue<Queue<GridOperationWithResults>> operationGraph = new Queue<Queue<GridOperationWithResults>>();
                // Each node becomes one queue of operations in the graph, in the order the nodes
                // were chained.
                foreach (var node in nodeStack)
                {
                    var nodeQueue = new Queue<GridOperationWithResults>();
                    foreach (var op in node.SelectedOperations)
                    {
                        foreach (var pay in op.Payouts)
                        {
                            // Payouts are merged by case-insensitive name into fresh Resource
                            // objects, e.g. two operations paying "Credits" 2 and "credits" 3
                            // yield one entry of 5 under the first name seen.
                            var currentPayoutAmount = result.ResourceGranted.Where(s => s.Name.ToLower() == pay.Name.ToLower()).FirstOrDefault();
                            if (currentPayoutAmount == null)
                            {
                                currentPayoutAmount = new Resource();
                                currentPayoutAmount.Name = pay.Name;
                                currentPayoutAmount.Count = pay.Count;
                                result.ResourceGranted.Add(currentPayoutAmount);
                            }
                            else
                            {
                                currentPayoutAmount.Count += pay.Count;
                            }
                        }

                        // Each operation carries the scalar state of its own node so it can be
                        // replayed with the right scaling.
                        op.PayoutScalarState = node.ScalarState;
                        nodeQueue.Enqueue(op);
                    }
                    operationGraph.Enqueue(nodeQueue);
                }

                CollapsingLogger.Log(nodeStack.Last().SymbolColumns.Print());

                SymbolQueue junkQueues;
                if (!FillJunk(machineState, nodeStack, out junkQueues))
                {
                    // A failed junk fill discards this attempt and starts a new search for the
                    // same payout.
                    continue;
                }
                


                result.ColumnSymbolQueue = junkQueues.ColumnalSymbolQueue;
                result.OperationGraphResults = operationGraph;
                result.GameName = Config.Name;
                // The machine carries forward the buffs of the final grid; UpdateAndExpire then
                // returns the ones that ran out, so they can be reported in the result.
                machineState.Buffs = nodeStack.Last().Grid.Buffs.Clone();
                result.ExpiredBuffs = machineState.Buffs.UpdateAndExpire();
                machineState.Data.PayoutSelected.Increment(payout, 1);

                // Returns are recorded under the bet resource's name, and a zero is recorded when
                // nothing of that name was granted, so every selected payout gets an entry.
                var creditCount = result.ResourceGranted.FirstOrDefault(s => s.Name.ToLower() == machineState.BetResource.Name.ToLower());
                if (creditCount != null)
                {
                    machineState.Data.PayoutReturns.Increment(payout, creditCount.Count);
                }
                else
                {
                    machineState.Data.PayoutReturns.Increment(payout, 0);
                }

                return result;
            }

            throw new Exception($"Failed to generate a successful spin after 3 retries:  {payout.MinMultiplier} {payout.MaxMultiplier}");
        }

        private IGridOperation GridOperationFactory(GridOperationConfig config)
        {
            // Operations are matched on config type first and by name only afterwards, so a typed
            // config never reaches the name switch.
            if (config is CellBuffOperationConfig)
            {
                var o = config as CellBuffOperationConfig;
                if (o.Pattern == null)
                {
                    // With no pattern configured, the "FullT" positions plus the origin point are
                    // used, and the result is stored back on the config object itself.
                    List<Point> points = new List<Point>(GridPattern.Patterns["FullT"].Positions);
                    points.Add(new Point(0, 0));
                    o.Pattern = GridPattern.FromPoints(points);
                }
                return new CellBuffGridOperation(o);
            }

            if (config is TransformConfig)
            {
                return new TransformGridOperation(config as TransformConfig);
            }

            if (config is MatchWithTransformConfig)
            {
                return new MatchWithTransformGridOperation(config as MatchWithTransformConfig);
            }

            switch (config.Name)
            {
                case "SplatterScatter":
                    return new SplatterScatterOperation(config, new WeightedSymbolConfig("Tbomb", 1, false, 1, true, false));
                case "Match":
                    return new MatchNGridOperation(config);
                case "BombMatch":
                    // The bomb symbol is looked up by exact name among the weighted symbols; First
                    // throws if no symbol has the configured special-symbol name.
                    return new WildBombMatchNGridOperation(config, Config.WeightedSymbols.First(s => s.Name == config.SpecialSymbol));
            }

            return null;
        }

        /// <summary>
        /// Recursive depth-first search. remainingPayout is what still has to be paid, and
        /// maxNegative is how far below zero it may go. With Min 2 and Max 5 the search starts with
        /// remaining 2 and maxNegative -3. A node scoring 1.5 leaves 0.5, so a child is tried. A
        /// child scoring 3 gives -2.5, which is within -3, so the search succeeds with a total of
        /// 4.5.
        /// </summary>
        private bool TraverseNodes(MachineState state, List<GridOperationNode> FinalList, GridOperationNode potentialNode, double remainingPayout, double maxNegative, List<IGridOperation> allGridOperations)
        {

            CollapsingLogger.Log("Starting new node");
            state.Data.NodesExplored++;


            // Built as a delegate so PopulateUntil can re-query it. It returns operations with
            // positive weight whose conditions all hold when this candidate node is appended to
            // the accepted chain.
            Func<IEnumerable<IGridOperation>> getAvailableOperations = () =>
            {
                List<GridOperationNode> potentialFuture = new List<GridOperationNode>(FinalList);
                potentialFuture.Add(potentialNode);
                List<IGridOperation> validOperations = allGridOperations
                    .Where(o => o.Weight > 0 &&
                    (o.Conditions == null || o.Conditions.Count() == 0 ||
                    o.Conditions.All(c =>
                    {
                        var result = c.IsMet(potentialFuture);
                        return result.Success;
                    }))).ToList();
                return validOperations;
            };

            //attempt to fill up until we're in a valid range, return success.
            potentialNode.PopulateUntil(state, remainingPayout, maxNegative, getAvailableOperations);

            //if an op is selected and were now in our desired payout range we're successful!
            //if an op is selected and were too low on our payout, this node successfully paid out but not to the scale we want - recursive call a new node
            if (!potentialNode.HasUnjunkableSymbol(GetAllGameSymbols().Where(s => s.IsJunkable).Count()))
            {
                // A node is accepted only if it selected at least one operation and did not
                // overshoot: remaining minus score must stay at or above maxNegative.
                if (potentialNode.SelectedOperations.Count > 0 && remainingPayout - potentialNode.Score >= maxNegative)
                {
                    CollapsingLogger.Log($"Selected new node. Selected Ops: {potentialNode.SelectedOperations.Count}, Remaining: {remainingPayout}, Score {potentialNode.Score}");

                    FinalList.Add(potentialNode);
                    //attempt to spawn a new node to verify we match our criteria, if not, back up one
                    var newRemaining = remainingPayout - potentialNode.Score;
                    if (newRemaining <= ZeroTolerance)
                    {
                        return true;
                    }

                    //do a loop with a few attempts at finding success here, it's possible to eliminate successful spins for a different additive state
                    for (int i = 0; i < 3; i++)
                    {
                        if (TraverseNodes(state, FinalList, potentialNode.SpawnNewNode(), newRemaining, maxNegative, allGridOperations))
                        {
                            return true;
                        }
                    }

                    // When every child fails, the node is removed from the chain and then falls
                    // through to the rollback below.
                    FinalList.Remove(potentialNode);
                    CollapsingLogger.Log($"Rejected node due to child failure!");
                }
            }

            CollapsingLogger.Log($"Rejected new node. Selected Ops: {potentialNode.SelectedOperations.Count}, Remaining: {remainingPayout}, Score {potentialNode.Score}");

            //otherwise, we were not successful and we should rollback.
            potentialNode.RollbackNode(PayoutScalar);
            return false;
        }

        private List<GridOperationNode> GetResultSequence(MachineState state, Payout payout)
        {
            // maxNegative is the width of the payout band, e.g. Min 2 and Max 5 allow the score to
            // exceed the minimum by up to 3.
            var maxPay = payout.MaxMultiplier - payout.MinMultiplier;
            var minPay = payout.MinMultiplier;
            var maxNegative = -maxPay;

            var seedNode = new GridOperationNode(PayoutScalar, OperationLimiter, Rand)
            {
                Grid = DefaultGrid.Clone(false)
            };
            seedNode.BuildSymbolColumnsFromGrid();
            // The seed node starts from the default grid but continues from the machine's state.
            seedNode.ResumeFromMachineState(state);

            List<GridOperationNode> finalResultSet = new List<GridOperationNode>();
            //Executes our iterative depth search with history. Pass in new node.

            if (!TraverseNodes(state, finalResultSet, seedNode, minPay, maxNegative, OperationBank))
            {

                //Dead spin, Failover
                //Place a empty node in the selected op results so that it has a no-operation visual and junker list.
                var deadspinNode = new GridOperationNode(PayoutScalar, OperationLimiter, Rand);
                deadspinNode.Grid = DefaultGrid.Clone(false);
                deadspinNode.Grid.Buffs = state.Buffs.Clone();
                deadspinNode.BuildSymbolColumnsFromGrid();

                finalResultSet.Add(deadspinNode);
            }

            // Records how many nodes the final chain used, including the one-node dead-spin case.
            state.Data.NodeDepthCount.Increment(finalResultSet.Count, 1);
            return finalResultSet;
        }

        private bool FillJunk(MachineState state, List<GridOperationNode> nodeStack, out SymbolQueue symbolQueue)
        {
            if (nodeStack == null || nodeStack.Count == 0)
            {
                symbolQueue = null;
                return false;
            }

            return NewSequenceLoop(state, nodeStack, out symbolQueue);
        }

        private bool NewSequenceLoop(MachineState state, List<GridOperationNode> nodeStack, out SymbolQueue symbolQueue)
        {
            // At most three junk-fill attempts are made, each with a fresh SymbolQueue and new
            // random draws; the caller treats failure as a reason to retry the whole spin.
            for (int x = 0; x < 3; x++)
            {

                state.Data.JunkerAttempts++;
                //foreach node in stack, Build a following symbol list for each column, known as symbol queues.
                symbolQueue = new SymbolQueue(nodeStack, Rand, GetAllGameSymbols());

                symbolQueue.CloneColumnQueue();
                // The queues are played through the operation bank before the junk fill is
                // attempted.
                symbolQueue.PlayOutSymbolQueue(OperationBank);

                if (symbolQueue.AttemptJunkFill())
                {
                    symbolQueue.FinalizeQueues();
                    return true;
                }
            }

            symbolQueue = null;
            return false;
        }

        public List<WeightedSymbolConfig> GetAllGameSymbols()
        {
            return Config.WeightedSymbols;
        }

    }
}
