using System;
using System.Collections;
using System.Collections.Generic;

namespace GalsaNia.Core.Game
{
    // A set of cells kept in the order they were added; each cell is in it once.
    public class CellSet : IEnumerable<Cell>
    {
        private readonly List<Cell> _cells = new List<Cell>();
        private readonly HashSet<Cell> _lookup = new HashSet<Cell>();

        private CellSet()
        {
        }

        public CellSet(int x, int y, int width, int height, int z, int depth)
        {
            Add(x, y, width, height, z, depth);
        }

        // Adds every cell of the block; an empty width, height or depth adds nothing.
        public void Add(int x, int y, int width, int height, int z, int depth)
        {
            for (int dz = 0; dz < depth; dz++)
            {
                for (int dy = 0; dy < height; dy++)
                {
                    for (int dx = 0; dx < width; dx++)
                    {
                        Add(Cell.GetCell(x + dx, y + dy, z + dz));
                    }
                }
            }
        }

        private void Add(Cell cell)
        {
            if (_lookup.Add(cell))
            {
                _cells.Add(cell);
            }
        }

        // The smallest block holding every cell; an empty set gives an empty block at 0,0.
        public Rectangle2D Bounds
        {
            get
            {
                if (_cells.Count == 0)
                {
                    return new Rectangle2D(0, 0, 0, 0);
                }

                int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
                foreach (var cell in _cells)
                {
                    minX = Math.Min(minX, cell.X);
                    minY = Math.Min(minY, cell.Y);
                    maxX = Math.Max(maxX, cell.X);
                    maxY = Math.Max(maxY, cell.Y);
                }

                return new Rectangle2D(minX, minY, maxX - minX + 1, maxY - minY + 1);
            }
        }

        public bool Contains(Cell cell)
        {
            return cell != null && _lookup.Contains(cell);
        }

        public bool Intersects(CellSet other)
        {
            foreach (var cell in other._cells)
            {
                if (_lookup.Contains(cell))
                {
                    return true;
                }
            }

            return false;
        }

        public CellSet Clone()
        {
            return Translated(0, 0, 0);
        }

        public CellSet Translated(int dx, int dy, int dz = 0)
        {
            var result = new CellSet();
            foreach (var cell in _cells)
            {
                result.Add(cell.Translated(dx, dy, dz));
            }

            return result;
        }

        public void Translate(int dx, int dy, int dz)
        {
            var moved = Translated(dx, dy, dz);
            _cells.Clear();
            _lookup.Clear();
            foreach (var cell in moved._cells)
            {
                Add(cell);
            }
        }

        // The corner of the bounds, which need not be a member for a set that is not a block.
        public Cell GetTopLeftCell()
        {
            var bounds = Bounds;
            return Cell.GetCell(bounds.X, bounds.Y);
        }

        public Cell GetBottomRightCell()
        {
            var bounds = Bounds;
            return Cell.GetCell(bounds.X2 - 1, bounds.Y2 - 1);
        }

        public Cell GetRandomCell(Random random)
        {
            return _cells.Count == 0 ? null : _cells[random.Next(_cells.Count)];
        }

        // The mean cell coordinates, e.g. 0.5, 0.5 for the block 0,0 to 1,1.
        public void CalcBarycenter(out float x, out float y)
        {
            x = 0;
            y = 0;
            if (_cells.Count == 0)
            {
                return;
            }

            foreach (var cell in _cells)
            {
                x += cell.X;
                y += cell.Y;
            }

            x /= _cells.Count;
            y /= _cells.Count;
        }

        // The ring of outside cells touching the set along a side or at a corner.
        public CellSet GetBorderCells()
        {
            return GetOutsideNeighbours(true);
        }

        // The outside cells that share a side with the set; corner cells are left out.
        public CellSet GetBorderingCells()
        {
            return GetOutsideNeighbours(false);
        }

        // The member cells that have an outside cell next to them along a side.
        public CellSet GetInnerBorderCells()
        {
            var result = new CellSet();
            foreach (var cell in _cells)
            {
                if (!Contains(cell.Translated(1, 0)) || !Contains(cell.Translated(-1, 0)) || !Contains(cell.Translated(0, 1)) || !Contains(cell.Translated(0, -1)))
                {
                    result.Add(cell);
                }
            }

            return result;
        }

        private CellSet GetOutsideNeighbours(bool withCorners)
        {
            var result = new CellSet();
            foreach (var cell in _cells)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    for (int dx = -1; dx <= 1; dx++)
                    {
                        if ((dx == 0 && dy == 0) || (!withCorners && dx != 0 && dy != 0))
                        {
                            continue;
                        }

                        var neighbour = cell.Translated(dx, dy);
                        if (!Contains(neighbour))
                        {
                            result.Add(neighbour);
                        }
                    }
                }
            }

            return result;
        }

        public IEnumerator<Cell> GetEnumerator()
        {
            return _cells.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
