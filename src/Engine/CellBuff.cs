namespace Engine
{
    /// <summary>
    /// A buff on a cell, which stays on the cell while symbols fall through it and lasts
    /// SpinsLeft more spins.
    /// </summary>
    public class CellBuff
    {
        public CellBuff(Point position, int spinsLeft)
        {
            Position = position;
            SpinsLeft = spinsLeft;
        }

        public Point Position { get; private set; }
        public int SpinsLeft { get; set; }
    }
}
