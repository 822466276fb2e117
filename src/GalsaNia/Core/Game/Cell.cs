/*
 * An immutable grid coordinate compared by value, where every operation returns a new Cell. X and
 * Y drive distances, neighbours and gizmo drawing. Z is carried through translation, flipping,
 * equality and hashing, but it is neither exposed nor counted in distances.
 */
using System;
using UnityEngine;

namespace GalsaNia.Core.Game
{
    public class Cell
    {
        /// <summary>
        /// Its coordinates are 0,0,0, so it equals GetCell(0, 0) and == cannot tell the two apart.
        /// </summary>
        public static readonly Cell Empty = new Cell(0, 0, 0);

        private readonly int _x;
        private readonly int _y;
        private readonly int _z;

        private Cell(int x, int y, int z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        public static Cell GetCell(int x, int y, int z = 0)
        {
            return new Cell(x, y, z);
        }

        public int X
        {
            get { return _x; }
        }

        public int Y
        {
            get { return _y; }
        }

        public Cell Translated(int dx, int dy, int dz = 0)
        {
            // For example, (2,3).Translated(1,-1) gives (3,2), with Z plus dz.
            return new Cell(_x + dx, _y + dy, _z + dz);
        }

        // Mirrors the cell across the diagonal, the same way a flipped footprint swaps its axes.
        public Cell Flipped()
        {
            return new Cell(_y, _x, _z);
        }

        public float Distance(Cell other)
        {
            return (float)Math.Sqrt(DistanceSqr(other));
        }

        public float DistanceSqr(Cell other)
        {
            float dx = other._x - _x;
            float dy = other._y - _y;
            // Measures in the plane only: from (0,0) to (3,4) this gives 25, and Distance gives 5.
            return dx * dx + dy * dy;
        }

        // Of the eight cells around this one, the one closest to start.
        public Cell GetNearestSurroundingCell(Cell start)
        {
            Cell nearest = null;
            float nearestDistance = float.MaxValue;
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    if (dx == 0 && dy == 0)
                    {
                        continue;
                    }

                    var each = Translated(dx, dy);
                    var distance = each.DistanceSqr(start);
                    // Strict less-than keeps the first of equal candidates in scan order (dx
                    // outer, dy inner, each from -1). From (0,0) toward (5,0) it picks (1,0) at 16
                    // over (1,-1) and (1,1) at 17; with start on this cell it picks (-1,0).
                    if (distance < nearestDistance)
                    {
                        nearest = each;
                        nearestDistance = distance;
                    }
                }
            }

            return nearest;
        }

        // Outlines the cell on the ground plane, grid Y mapping to world -z; crossed draws both
        // diagonals as well.
        public void DrawGizmo(Color color, bool crossed)
        {
            // Sets the shared Gizmos color and leaves it set. Gizmos draw only when called from
            // Unity's gizmo callbacks.
            Gizmos.color = color;
            // Cell (2,3) covers x 2 to 3 and z -4 to -3.
            var topLeft = new Vector3(_x, 0, -_y);
            var topRight = new Vector3(_x + 1, 0, -_y);
            var bottomLeft = new Vector3(_x, 0, -_y - 1);
            var bottomRight = new Vector3(_x + 1, 0, -_y - 1);
            Gizmos.DrawLine(topLeft, topRight);
            Gizmos.DrawLine(topRight, bottomRight);
            Gizmos.DrawLine(bottomRight, bottomLeft);
            Gizmos.DrawLine(bottomLeft, topLeft);
            if (crossed)
            {
                Gizmos.DrawLine(topLeft, bottomRight);
                Gizmos.DrawLine(topRight, bottomLeft);
            }
        }

        // Cells are values: two cells at the same coordinates are equal wherever they came from.
        public override bool Equals(object obj)
        {
            var other = obj as Cell;
            return !ReferenceEquals(other, null) && other._x == _x && other._y == _y && other._z == _z;
        }

        public override int GetHashCode()
        {
            // Uses all three coordinates like Equals, so equal cells hash equally; (1,2,0) gives
            // 245551.
            return (_x * 7919 + _y) * 31 + _z;
        }

        public static bool operator ==(Cell a, Cell b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // Two nulls were already handled above as equal; a single null is unequal.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(Cell a, Cell b)
        {
            return !(a == b);
        }
    }
}
