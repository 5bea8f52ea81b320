namespace Collapsing
{
    public class CellBuffOperationConfig : GridOperationConfig
    {
        /// <summary>
        /// The cells buffed, around the match's starting cell; null means FullT plus that cell.
        /// </summary>
        public GridPattern Pattern { get; set; }

        /// <summary>
        /// Spins a buff lasts, the spin that placed it included.
        /// </summary>
        public int BuffSpins { get; set; }
    }
}
