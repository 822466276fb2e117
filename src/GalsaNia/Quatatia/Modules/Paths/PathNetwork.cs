/*
 * Keeps a 512 by 512 grid of walkability flags for the park, one PathGroups bit set per cell,
 * where a cell is walkable for a group when it shares at least one bit with that group. Init must
 * run before anything else: it fills cells from each extension's unlock state, builds the path
 * finder over the grid, then applies the fixed blocked-cell list. After that, AreaUnlocked reopens
 * unlocked areas, modules add or clear group bits through SetAccessibleCells and
 * SetInaccessibleCells, and the query methods read both the flag grid and the extension unlock
 * state.
 */
using Algorithms;
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Modules.Extension;
using UnityEngine;
using GalsaNia.Core.Service;


namespace GalsaNia.Quatatia.Modules.Paths
{
    /// <summary>
    /// Network is represented by a PathGroups[,] matrix. For grid city building game it's most simple solution.
    /// Graph represents a city, nodes represents domino fields on the ground, edges represents other graph nodes you can walk to.
    /// </summary>
    public class PathNetwork : IDisposable
    {
        /// <summary>
        /// Bit flags, so one cell can allow several groups at once and a group test is a bitwise
        /// AND.
        /// </summary>
        [Flags]
        public enum PathGroups : uint
        {
            None = 0x00000000,                              // blocked
            UnassignedDudes = 0x00000001,                   // only unassigned animals can move here
            AssignedDudes = 0x00000002,                     // only assigned animals can move here
            Enclosure = 0x00000004,
            EnclosureEntrance = 0x00000008,

            AllDudes = PathGroups.UnassignedDudes | PathGroups.AssignedDudes,
            /// <summary>
            /// Sets the low 28 bits, so an accessible cell matches every group defined here.
            /// </summary>
            All = 0x0FFFFFFF      // accessible cells carry all flags
        }

        private readonly System.Random _random;
        private PathFinderFast _pathFinder;
        private PathGroups[,] _cells;
        /// <summary>
        /// Holds 1 for cells that the BlockedCells list closes for good and 0 otherwise; the
        /// accessibility setters and AreaUnlocked check it so they never reopen those cells.
        /// </summary>
        private byte[,] _staticallyBlockedCells;

        /// <summary>
        /// 4096 / 8 = 512 cells on each axis.
        /// </summary>
        private const int Width = 4096/8;
        private const int Height = 4096/8;

        private IExtensionManager _extensions;

        public PathNetwork()
        {
            _random = new System.Random();
        }

        /// <summary>
        /// Looks up the extension manager on first use and keeps it for later calls.
        /// </summary>
        private IExtensionManager Extensions
        {
            get
            {
                if (_extensions == null)
                {
                    _extensions = ServiceLocator.Instance.GetService<IExtensionManager>();
                }

                return _extensions;
            }
        }

        public void Init()
        {
            // Init cost map
            _staticallyBlockedCells = new byte[Width, Height];
            _cells = new PathGroups[Width, Height];
            // GetUpperBound gives the last index (511), so the loops below use <= to include it.
            var w = _cells.GetUpperBound(0);
            var h = _cells.GetUpperBound(1);
            for (int x = 0; x <= w; x++)
            {
                for (int y = 0; y <= h; y++)
                {
                    if (Extensions.IsPositionUnlocked(x, y))
                    {
                        _cells[x, y] = PathGroups.All;
                    }
                    else
                    {
                        _cells[x, y] = PathGroups.None;
                    }

                    _staticallyBlockedCells[x, y] = 0;
                }
            }

            // The path finder is built only after every cell has its first value.
            _pathFinder = new PathFinderFast(_cells);

            // Runs last so the fixed blocks override the All flags just written.
            InitializeStaticallyBlockedCells();
        }

        /// <summary>
        /// Statically blocked cells which can never be accessible, even if these cells are on accessible extensions
        /// </summary>
        private void InitializeStaticallyBlockedCells()
        {
            var w = _cells.GetUpperBound(0);
            var h = _cells.GetUpperBound(1);
            // If the BlockedCells asset is absent, no cell is statically blocked.
            var blockedCellsAsset = Resources.Load<TextAsset>("BlockedCells");
            if (blockedCellsAsset == null)
                return;

            // The asset text is a flat comma-separated list read as x,y pairs; for example
            // "3,4,10,2" blocks (3,4) and (10,2).
            var blocked = blockedCellsAsset.text.Split(',').Select<string, int>(int.Parse).ToArray();
            for (int i = 0; i < blocked.Length; i += 2)
            {
                _staticallyBlockedCells[blocked[i], blocked[i + 1]] = 1;
                // Only coordinates below the last index (511) are closed in the flag grid, while
                // the static marker above is written for every listed pair.
                if (blocked[i] < w && blocked[i + 1] < h)
                {
                    _cells[blocked[i], blocked[i + 1]] = PathGroups.None;
                }
            }
        }

        public void AreaUnlocked(string extensionId)
        {
            // Reads the field and not the property, so it depends on Init having already filled
            // the field through the Extensions property.
            var def = _extensions.GetExtensionDef(extensionId);

            // Both loops include the far edge, so an area at X 10 with Width 4 updates x from 10
            // to 14.
            for (int x = def.Position.X; x <= def.Position.X + def.Width; x++)
            {
                for (int y = def.Position.Y; y <= def.Position.Y + def.Height; y++)
                {
                    // Resets each cell to All unless it is statically blocked, which also drops
                    // any group bits set earlier in that area.
                    _cells[x, y] = _staticallyBlockedCells[x, y] == 1 ? PathGroups.None : PathGroups.All;
                }
            }
        }

        public List<PathFinderNode> FindPath(Cell from, Cell to, PathGroups pathGroup)
        {
            var path = _pathFinder.FindPath(from, to, pathGroup);
            // Callers always get a list; it is empty when the path finder returns no path.
            return path ?? new List<PathFinderNode>();
        }

        public bool IsCellBlocked(Cell cell, PathGroups pathGroup)
        {
            // Coordinates below zero or at or above the last index (511) count as blocked.
            if (cell.X >= _cells.GetUpperBound(0) || cell.X < 0 || cell.Y >= _cells.GetUpperBound(1) || cell.Y < 0)
                return true;

            // A cell is blocked when it shares no bit with the group, e.g. a cell holding only
            // AssignedDudes (2) tested for UnassignedDudes (1) gives 2 & 1 = 0; it is also blocked
            // while its extension is still locked.
            return ((_cells[cell.X, cell.Y] & pathGroup) == PathGroups.None) || !Extensions.IsPositionUnlocked(cell.X, cell.Y);
        }

        public bool IsCellStaticallyBlocked(Cell cell)
        {
            // Does no range check, so coordinates outside 0 to 511 throw.
            return _staticallyBlockedCells[cell.X, cell.Y] == 1;
        }

        public bool IsCellFree(Cell cell, PathGroups group)
        {
            return !IsCellBlocked(cell, group);
        }

        /// <summary>
        /// Sets cells that animals can walk on
        /// </summary>
        /// <param name="cells">Cells which are accessible</param>
        /// <param name="pathGroup"></param>
        public void SetAccessibleCells(IEnumerable<Cell> cells, PathGroups pathGroup)
        {
            // Static blocks are skipped so adding bits can never reopen them.
            foreach (var cell in cells.Where((each) => _staticallyBlockedCells[each.X, each.Y] == 0))
            {
                // ORs the bits in, keeping any groups the cell already allows.
                _cells[cell.X, cell.Y] |= pathGroup;
            }
        }

        /// <summary>
        /// Sets cells in which animals cant walk (explicit set)
        /// </summary>
        /// <param name="cells">Cells which are inaccessible</param>
        /// <param name="group"></param>
        public void SetInaccessibleCells(IEnumerable<Cell> cells, PathGroups group)
        {
            foreach (var cell in cells)
            {
                // Clears only the given bits; passing All closes the cell for every group.
                _cells[cell.X, cell.Y] &= ~group;
            }
        }

        public Cell GetRandomFreeCell(PathGroups group, Cell nextTo = null, int maxDistance = 0)
        {
            // With a center cell the search window is clamped to the grid, e.g. nextTo (10,10) and
            // maxDistance 3 give x and y from 7 to 13; without one it spans the whole grid.
            int xMin = nextTo == null ? 0 : Math.Min(Math.Max(0, nextTo.X - maxDistance), _cells.GetUpperBound(0));
            int xMax = nextTo == null ? _cells.GetUpperBound(0) : Math.Max(Math.Min(nextTo.X + maxDistance, _cells.GetUpperBound(0)), 0);
            int yMin = nextTo == null ? 0 : Math.Min(Math.Max(0, nextTo.Y - maxDistance), _cells.GetUpperBound(1));
            int yMax = nextTo == null ? _cells.GetUpperBound(1) : Math.Max(Math.Min(nextTo.Y + maxDistance, _cells.GetUpperBound(1)), 0);

            // Checks first that at least one free cell exists in the window, so the random loop is
            // not started when nothing can be found; the ranges stop before xMax and yMax, as
            // Random.Next does.
            if (!(from eachX in Enumerable.Range(xMin, Math.Max(1, xMax - xMin)) from eachY in Enumerable.Range(yMin, Math.Max(1, yMax - yMin)) select Cell.GetCell(eachX, eachY, 0)).Any((each) => IsCellFree(each, group)))
            {
                return null;
            }

            Cell ret;
            int counter = 0;
            // Draws at most 1000 random cells; if all are blocked, the last draw is returned
            // anyway.
            do
            {
                ret = Cell.GetCell(_random.Next(xMin, xMax), _random.Next(yMin, yMax), 0);
                counter++;
            } while (IsCellBlocked(ret, group) && counter < 1000);
            return ret;
        }

        /// <summary>
        /// Scans start positions column by column from (0,0) for the first sizeX by sizeY block
        /// whose cells are all on unlocked extensions and not statically blocked, ignoring the
        /// dynamic group flags.
        /// </summary>
        public Cell GetRandomFreeStaticCell(int sizeX, int sizeY)
        {
            var notFound = true;
            Cell cell = null;
            int counterX = 0, counterY = 0;

            for (counterX = 0; (counterX < Width) && notFound; counterX++)
            {
                for (counterY = 0; (counterY < Height) && notFound; counterY++)
                {
                    notFound = false;
                    for (int x = 0; (x < sizeX) && !notFound; x++)
                    {
                        for (int y = 0; y < sizeY; y++)
                        {
                            cell = Cell.GetCell(counterX + x, counterY + y, 0);
                            if (Extensions.IsPositionUnlocked(counterX + x, counterY + y) && !IsCellStaticallyBlocked(cell))
                            {
                                notFound = false;
                            }
                            else
                            {
                                notFound = true;
                                // On a blocked cell the scan jumps ahead in y by the offset of
                                // that cell, so the next start already lies past it.
                                counterY += y;
                                break;
                            }
                        }
                    }
                }
            }

            // On success this is the last cell checked, the corner at offset (sizeX - 1, sizeY -
            // 1) from the block's start, not its top-left cell.
            return notFound ? null : cell;
        }

        /// <summary>
        /// Checks if any cell in a given set is blocked
        /// </summary>
        /// <param name="set"></param>
        /// <param name="groups"></param>
        /// <returns>True if at least one cell in set is blocked, false otherwise</returns>
        public bool IsBlocked(CellSet set, PathGroups groups)
        {
            // Any blocked cell makes the whole set blocked; an empty set is never blocked.
            foreach (var cell in set)
            {
                if (IsCellBlocked(Cell.GetCell(cell.X, cell.Y, 0), groups))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if any cell in a given rectangle is blocked
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="groups"></param>
        /// <returns>True if at least one cell in set is blocked, false otherwise</returns>
        public bool IsBlocked(Rectangle2D rect, PathGroups groups)
        {
            // Both loops include X2 and Y2.
            for (int x = rect.X; x <= rect.X2; x++)
            {
                for (int y = rect.Y; y <= rect.Y2; y++)
                {
                    if (IsCellBlocked(Cell.GetCell(x, y, 0), groups))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public Cell GetNextFreeCell(CellSet set, PathGroups groups, int limit = 100)
        {
            // If the set fits where it is, its own top-left cell is the answer.
            if (!IsBlocked(set, groups))
            {
                return set.GetTopLeftCell();
            }

            var rect = new Rectangle2D(set.Bounds.X, set.Bounds.Y, set.Bounds.Width, set.Bounds.Height, 0, 0);
            // Tries shifts of growing distance in the order right, left, down, up; with the
            // default limit of 100 that is at most 99 steps and 396 tests, after which null is
            // returned.
            for (int i = 1; i < limit; i++)
            {
                if (!IsBlocked(rect.Translated(i, 0, 0), groups))
                {
                    // Returns the top-left cell of the shifted rectangle, the position where the
                    // whole set fits.
                    return Cell.GetCell(rect.X + i, rect.Y, 0);
                }

                if (!IsBlocked(rect.Translated(-i, 0, 0), groups))
                {
                    return Cell.GetCell(rect.X - i, rect.Y, 0);
                }

                if (!IsBlocked(rect.Translated(0, i, 0), groups))
                {
                    return Cell.GetCell(rect.X, rect.Y + i, 0);
                }

                if (!IsBlocked(rect.Translated(0, -i, 0), groups))
                {
                    return Cell.GetCell(rect.X, rect.Y - i, 0);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the cell itself when free, otherwise searches square rings of growing radius
        /// around it.
        /// </summary>
        public Cell GetNextFreeCell(Cell cell, PathGroups group)
        {
            Cell ret = null;
            if (IsCellFree(cell, group))
            {
                return cell;
            }

            int s = 1;
            // The radius has no upper limit; the loop ends only once a free cell is found.
            while (ret == null)
            {
                // Walks the top and bottom rows of the ring first, corners included.
                for (int x = cell.X - s; x <= cell.X + s; x++)
                {
                    if (IsCellFree(Cell.GetCell(x, cell.Y - s, 0), group))
                    {
                        ret = Cell.GetCell(x, cell.Y - s, 0);
                        break;
                    }

                    if (IsCellFree(Cell.GetCell(x, cell.Y + s, 0), group))
                    {
                        ret = Cell.GetCell(x, cell.Y + s, 0);
                        break;
                    }
                }

                if (ret == null)
                {
                    // Then walks the left and right columns without the corners, which the row
                    // pass already tested.
                    for (int y = cell.Y - s + 1; y <= cell.Y + s - 1; y++)
                    {
                        if (IsCellFree(Cell.GetCell(cell.X - s, y, 0), group))
                        {
                            ret = Cell.GetCell(cell.X - s, y, 0);
                            break;
                        }

                        if (IsCellFree(Cell.GetCell(cell.X + s, y, 0), group))
                        {
                            ret = Cell.GetCell(cell.X + s, y, 0);
                            break;
                        }
                    }
                }

                s++;
            }

            return ret;
        }

        public int GetWidth()
        {
            // Upper bound plus one gives the cell count on that axis, 512.
            return _cells.GetUpperBound(0) + 1;
        }

        public int GetHeight()
        {
            return _cells.GetUpperBound(1) + 1;
        }

        #region Dispose stuff

        [NonSerialized]
        private bool _disposed;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Nothing is released; the flag only stops the body from running twice, whether called
        /// directly or from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool explicitCall)
        {
            if (_disposed) return;

            if (explicitCall)
            {
            }

            _disposed = true;
        }

        ~PathNetwork()
        {
            Dispose(false);
        }

        #endregion
    }
}
