using Engine;

namespace Collapsing
{
    /// <summary>
    /// A match that also puts a buff on each cell of its pattern around the match's starting cell.
    /// </summary>
    public class CellBuffGridOperation : MatchNGridOperation
    {
        public CellBuffGridOperation(CellBuffOperationConfig config)
            : base(config)
        {
            BuffConfig = config;
        }

        private CellBuffOperationConfig BuffConfig { get; set; }

        public override bool TryApplyToGrid(double remainingPayout, double maxNegative, IPayoutScalar scalar, Grid grid, out GridOperationResult result)
        {
            if (!base.TryApplyToGrid(remainingPayout, maxNegative, scalar, grid, out result))
            {
                return false;
            }

            // TryGetMatchingSymbols lists the starting cell last.
            var start = result.GridPoints[result.GridPoints.Count - 1];
            foreach (var offset in BuffConfig.Pattern.Positions)
            {
                var cell = new Point(start.X + offset.X, start.Y + offset.Y);
                if (grid.IsInGrid(cell))
                {
                    grid.Buffs.Add(new CellBuff(cell, BuffConfig.BuffSpins));
                }
            }

            return true;
        }
    }
}
