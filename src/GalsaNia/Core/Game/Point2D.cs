namespace GalsaNia.Core.Game
{
    /// <summary>
    /// An immutable pair of integer coordinates.
    /// </summary>
    public class Point2D
    {
        public Point2D(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; private set; }

        public int Y { get; private set; }
    }
}
