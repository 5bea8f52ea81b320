using System.Collections.Generic;

namespace Collapsing
{
    public class BombGridOperationResult : GridOperationResult
    {
        /// <summary>
        /// Both lists start empty rather than null, so a result with no fuse or blast reads as
        /// empty.
        /// </summary>
        public BombGridOperationResult()
        {
            FusePoints = new List<GridPointResult>();
            BlastedPoints = new List<GridPointResult>();
        }

        /// <summary>
        /// This stays null until a bomb cell is set.
        /// </summary>
        public GridPointResult BombPoint { get; set; }
        public List<GridPointResult> FusePoints { get; set; }
        public List<GridPointResult> BlastedPoints { get; set; }
    }
}
