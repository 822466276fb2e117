using System;

namespace GalsaNia.Core.Game
{
    // A block of cells from (X, Y) spanning Width by Height; X2 and Y2 are the first column and
    // row past it. The z range (z, depth) follows the cell sets it is made from.
    public class Rectangle2D
    {
        private int _z;
        private int _depth;

        public Rectangle2D(int x, int y, int width, int height, int z = 0, int depth = 0)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            _z = z;
            _depth = depth;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int X2
        {
            get { return X + Width; }
        }

        public int Y2
        {
            get { return Y + Height; }
        }

        public Rectangle2D Translated(int dx, int dy, int dz = 0)
        {
            return new Rectangle2D(X + dx, Y + dy, Width, Height, _z + dz, _depth);
        }

        // Turns the block of cells around the pivot cell in quarter turns; a positive quarter
        // turn takes the offset (dx, dy) to (-dy, dx). Width and height swap on odd turns.
        public void RotateAround90(Point2D pivot, double degrees)
        {
            int turns = (((int)Math.Round(degrees / 90)) % 4 + 4) % 4;
            for (int i = 0; i < turns; i++)
            {
                int x = pivot.X - (Y2 - 1 - pivot.Y);
                int y = pivot.Y + (X - pivot.X);
                int width = Height;
                Height = Width;
                Width = width;
                X = x;
                Y = y;
            }
        }
    }
}
