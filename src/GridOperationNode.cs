using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Collapsing
{
    /// <summary>
    /// One step of the cascade: the board as it stands, the operations placed on it, and what
    /// they pay. SpawnNewNode gives the next step; RollbackNode takes the step back.
    /// </summary>
    public class GridOperationNode
    {
        private const int MaxOperationAttempts = 6;
        private const int MaxOperationsPerStep = 3;

        private readonly LCG rand;
        private readonly IPayoutScalar scalar;
        private readonly IGridOperationLimiter limiter;
        private List<KeyValuePair<Symbol, Symbol>> beforePopulate;
        private List<Symbol> movedSymbols = new List<Symbol>();
        private GridOperationNode parent;

        public GridOperationNode(IPayoutScalar scalar, IGridOperationLimiter limiter, LCG rand)
        {
            this.scalar = scalar;
            this.limiter = limiter;
            this.rand = rand;
            SelectedOperations = new List<GridOperationWithResults>();
        }

        public Grid Grid { get; set; }
        public List<GridOperationWithResults> SelectedOperations { get; private set; }
        public double Score { get; private set; }

        /// <summary>
        /// The scalar's state (the cascade level) while this step was populated.
        /// </summary>
        public int ScalarState { get; private set; }

        public SymbolColumns SymbolColumns { get; private set; }

        public void BuildSymbolColumnsFromGrid()
        {
            SymbolColumns = new SymbolColumns(Grid.Width, Grid.Symbols());
        }

        /// <summary>
        /// Starts a search: the buffs carried by the machine state, and the limiter's start.
        /// </summary>
        public void ResumeFromMachineState(MachineState state)
        {
            Grid.Buffs = state.Buffs.Clone();
            limiter.Start(rand);
        }

        /// <summary>
        /// Applies operations picked by weight until the step pays the remaining payout, holds
        /// MaxOperationsPerStep operations, or the attempts run out; the limiter may stop the
        /// cascade before any.
        /// </summary>
        public void PopulateUntil(MachineState state, double remainingPayout, double maxNegative, Func<IEnumerable<IGridOperation>> getOperations)
        {
            beforePopulate = Snapshot();
            scalar.NotifyNodeAdded(this);
            ScalarState = scalar.GetCurrentPayoutState();
            if (limiter.ShouldStop(this, Grid))
            {
                return;
            }

            for (var attempt = 0; attempt < MaxOperationAttempts && SelectedOperations.Count < MaxOperationsPerStep && Score < remainingPayout; attempt++)
            {
                var operations = getOperations().ToList();
                var table = new WeightedTable<IGridOperation>(o => o.Weight, operations);
                if (table.Sum == 0)
                {
                    break;
                }

                var operation = table.Select(rand.NextInt() % table.Sum);
                state.Data.GridOperationsAttempted.Increment(operation, 1);
                var beforeOperation = Snapshot();
                GridOperationResult result;
                if (!operation.TryApplyToGrid(remainingPayout - Score, maxNegative, scalar, Grid, out result))
                {
                    continue;
                }

                SelectedOperations.Add(new GridOperationWithResults(operation, result));
                if (MakesUnplannedMatch(beforeOperation, MatchLength(operations)))
                {
                    SelectedOperations.RemoveAt(SelectedOperations.Count - 1);
                    Restore(beforeOperation);
                    continue;
                }

                Score += result.Payout;
                scalar.NotifyOperationAdded(operation);
                state.Data.GridOperationsSelected.Increment(operation, 1);
            }

            // A step that nobody leaves is no cascade: the next board would be this one again.
            if (LeavingSymbols().Count == 0)
            {
                UndoOperations();
            }
        }

        /// <summary>
        /// True when an empty symbol can take none of the junkable symbols.
        /// </summary>
        public bool HasUnjunkableSymbol(int junkableCount)
        {
            return Grid.Symbols().Any(s => s.Config == null && s.DirtyKindCount >= junkableCount);
        }

        /// <summary>
        /// The next step: the winners leave, the symbols above them fall toward row 0, and new
        /// empty symbols enter at the top of each column. Buffs stay on their cells.
        /// </summary>
        public GridOperationNode SpawnNewNode()
        {
            var child = new GridOperationNode(scalar, limiter, rand) {Grid = Grid.Clone(true), parent = this};
            var leaving = LeavingSymbols();
            var entered = new List<Symbol>();
            for (var x = 0; x < Grid.Width; x++)
            {
                var rows = Enumerable.Range(0, Grid.Height).Where(y => Grid.Cells[x, y] != null).ToList();
                var staying = rows.Select(y => Grid.Cells[x, y].Symbol).Where(s => !leaving.Contains(s)).ToList();
                var refill = rows.Skip(staying.Count).Select(y => new Symbol(x, y)).ToList();
                entered.AddRange(refill);
                for (var i = 0; i < rows.Count; i++)
                {
                    child.Grid.Cells[x, rows[i]].Symbol = i < staying.Count ? staying[i] : refill[i - staying.Count];
                }

                for (var i = 0; i < staying.Count; i++)
                {
                    staying[i].X = x;
                    staying[i].Y = rows[i];
                    staying[i].PositionHistory.Add(new Point(x, rows[i]));
                }
            }

            child.movedSymbols = child.Grid.Symbols().Except(entered).ToList();
            child.SymbolColumns = new SymbolColumns(Grid.Width, entered);
            return child;
        }

        /// <summary>
        /// Undoes what this step did to the symbols it shares with earlier steps, and to the scalar.
        /// </summary>
        public void RollbackNode(IPayoutScalar payoutScalar)
        {
            if (beforePopulate != null)
            {
                UndoOperations();
                payoutScalar.NotifyNodeRollback(this);
            }

            foreach (var symbol in movedSymbols)
            {
                symbol.PositionHistory.RemoveAt(symbol.PositionHistory.Count - 1);
                var previous = symbol.PositionHistory[symbol.PositionHistory.Count - 1];
                symbol.X = previous.X;
                symbol.Y = previous.Y;
            }
        }

        /// <summary>
        /// The symbols that leave the board after this step: every operation's cells but those of
        /// transforms, which stay.
        /// </summary>
        internal HashSet<Symbol> LeavingSymbols()
        {
            return new HashSet<Symbol>(SelectedOperations
                .Where(o => !(o.Operation is TransformGridOperation))
                .SelectMany(o => o.Result.GridPoints)
                .Select(p => Grid.GetSymbolAt(p.X, p.Y)));
        }

        private List<KeyValuePair<Symbol, Symbol>> Snapshot()
        {
            return Grid.Symbols().Select(s => new KeyValuePair<Symbol, Symbol>(s, s.Clone())).ToList();
        }

        private static void Restore(List<KeyValuePair<Symbol, Symbol>> snapshot)
        {
            foreach (var pair in snapshot)
            {
                pair.Key.RestoreFrom(pair.Value);
            }
        }

        /// <summary>
        /// The fewest cells that make a match for any of the operations.
        /// </summary>
        internal static int MatchLength(IEnumerable<IGridOperation> operations)
        {
            return operations.OfType<MatchNGridOperation>().Select(o => o.Config.Length).DefaultIfEmpty(int.MaxValue).Min();
        }

        /// <summary>
        /// Whether a symbol the last operation placed joins a match with a symbol that does not
        /// leave: on this board, or on an earlier one where the symbol already stood. A wild on an
        /// earlier board always would, as it matches whatever stands beside it.
        /// </summary>
        private bool MakesUnplannedMatch(List<KeyValuePair<Symbol, Symbol>> beforeOperation, int length)
        {
            var placed = new HashSet<Symbol>(beforeOperation.Where(pair => pair.Value.Config == null && pair.Key.Config != null).Select(pair => pair.Key));
            if (placed.Any(s => s.PositionHistory.Count > 1 && s.Config is WeightedSymbolConfig && ((WeightedSymbolConfig)s.Config).Wild))
            {
                return true;
            }

            for (var node = this; node != null; node = node.parent)
            {
                var leaving = node.LeavingSymbols();
                Func<Symbol, SymbolConfig> face = s => node == this ? s.CurrentSymbolConfig : s.Config;
                for (var x = 0; x < Grid.Width; x++)
                {
                    for (var y = 0; y < Grid.Height; y++)
                    {
                        var symbol = node.Grid.GetSymbolAt(x, y);
                        if (symbol == null || !placed.Contains(symbol))
                        {
                            continue;
                        }

                        var group = node.Grid.GroupAround(new Point(x, y), symbol.Config, face);
                        if (group.Count >= length && group.Any(p => !leaving.Contains(node.Grid.GetSymbolAt(p.X, p.Y))))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private void UndoOperations()
        {
            Restore(beforePopulate);
            foreach (var operation in SelectedOperations)
            {
                scalar.NotifyOperationRollback(operation.Operation);
            }

            SelectedOperations.Clear();
            Score = 0;
        }
    }
}
