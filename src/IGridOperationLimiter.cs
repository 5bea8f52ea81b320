using Engine;

namespace Collapsing
{
    /// <summary>
    /// Limit cascade counts per grid operation
    /// </summary>
    public interface IGridOperationLimiter
    {
        void Start(LCG rand);

        /// <summary>
        /// Will get called once per cascade
        /// </summary>
        bool ShouldStop(GridOperationNode node, Grid grid);
    }
}
