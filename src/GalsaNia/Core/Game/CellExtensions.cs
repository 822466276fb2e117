using UnityEngine;

namespace GalsaNia.Core.Game
{
    public static class CellExtensions
    {
        // The cell's corner on the ground plane: grid X is world x, grid Y is world -z.
        public static Vector3 ToVector3(this Cell cell)
        {
            return new Vector3(cell.X, 0, -cell.Y);
        }
    }
}
