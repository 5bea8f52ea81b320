namespace Engine
{
    /// <summary>
    /// A cell in play on the grid and the symbol standing in it.
    /// </summary>
    public class GridCell
    {
        public Symbol Symbol { get; set; }
    }
}
