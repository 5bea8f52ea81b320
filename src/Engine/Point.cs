namespace Engine
{
    /// <summary>
    /// A cell position: X is the column, Y the row (0 is the bottom row).
    /// </summary>
    public struct Point
    {
        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }
    }
}
