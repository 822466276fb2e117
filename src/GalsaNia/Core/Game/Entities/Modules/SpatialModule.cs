/*
 * Each mutating call follows the same steps. It saves the previous occupied cells, changes the
 * position or the relative occupation, and recomputes the absolute cells. It then tells the entity
 * manager before the listeners, so a listener that queries the manager by cell already sees the
 * new footprint. Init reports a deformation, Flip reports a flip, and MoveTo, Move and
 * RotateAround report a move.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Game.Entities.Modules
{
    // Places an entity on the grid. The occupation is kept relative to the entity's cell, the
    // floor of its position, so OccupiedCells moves along with it. Every change is reported to the
    // owner's entity manager, which tracks the cells each entity takes, and to the owner's
    // ISpatialStateListener modules.
    public class SpatialModule : ISpatialModule
    {
        /// <summary>
        /// The entity whose manager and ISpatialStateListener modules receive every change.
        /// </summary>
        private readonly GameEntity _owner;
        private float _x;
        private float _y;
        /// <summary>
        /// The footprint relative to Cell. Flip and RotateAround replace it, and MoveTo leaves it
        /// alone.
        /// </summary>
        private CellSet _occupation;
        /// <summary>
        /// The absolute cells, equal to _occupation shifted by Cell. It is reassigned only by
        /// UpdateOccupiedCells, after the caller has kept the previous reference as oldCells.
        /// </summary>
        private CellSet _occupiedCells;

        public SpatialModule(GameEntity owner)
        {
            _owner = owner;
            _occupation = new CellSet(0, 0, 1, 1, 0, 1);
            _occupiedCells = _occupation.Clone();
            Scale = 1f;
        }

        public float X
        {
            get { return _x; }
        }

        public float Y
        {
            get { return _y; }
        }

        public Cell Cell
        {
            // Math.Floor rounds negative positions down, so x = -0.5 falls in cell -1, where a
            // plain int cast would give 0.
            get { return Cell.GetCell((int)Math.Floor(_x), (int)Math.Floor(_y)); }
        }

        public Cell CenterCell
        {
            get
            {
                var bounds = _occupiedCells.Bounds;
                // Integer division picks the lower middle cell. For bounds X = 2 and Width = 3 the
                // result is 3, and for Width = 4 it is 4.
                return Cell.GetCell(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            }
        }

        public CellSet OccupiedCells
        {
            get { return _occupiedCells; }
        }

        public bool Flipped { get; private set; }

        public float Rotation { get; set; }

        public float Scale { get; set; }

        // Whether a move within the same cell is reported too.
        protected virtual bool ReportsMovesWithinCell
        {
            get { return true; }
        }

        public void Init(int x, int y, CellSet occupation)
        {
            // The old cells are kept so the manager can take the entity out of them before adding
            // it to the new ones.
            var oldCells = _occupiedCells;
            _x = x;
            _y = y;
            _occupation = occupation;
            // The absolute cells must be rebuilt before reporting, because the manager reads the
            // new footprint from them.
            UpdateOccupiedCells();
            ReportCellsChanged(oldCells);
            // Init is reported as a deformation, not as a move, even when only the position
            // changed.
            foreach (var listener in _owner.GetModules<ISpatialStateListener>())
            {
                listener.OnDeformed(oldCells);
            }
        }

        public void MoveTo(Cell cell)
        {
            // The position lands exactly on the cell's corner, so any fraction from earlier moves
            // is dropped.
            MoveTo(cell.X, cell.Y);
        }

        public void MoveTo(float x, float y, float z = 0)
        {
            var oldCell = Cell;
            var oldCells = _occupiedCells;
            _x = x;
            _y = y;
            var newCell = Cell;
            // The footprint shifts only when the floored cell changes. Moving from x = 2.2 to 2.8
            // stays in cell 2, so the occupied cells stay as they are.
            if (newCell != oldCell)
            {
                UpdateOccupiedCells();
            }
            else if (!ReportsMovesWithinCell)
            {
                // The new position is already stored, but nothing is reported when the subclass
                // turns off reports of moves within one cell.
                return;
            }

            ReportMoved(oldCell, oldCells);
        }

        public void Move(int dx, int dy, int dz)
        {
            // Adds whole steps to the exact position and keeps any fraction, so x = 2.5 with dx =
            // 1 becomes 3.5.
            MoveTo(_x + dx, _y + dy);
        }

        // Turns the occupied cells around the pivot cell in quarter turns, as Rectangle2D does;
        // the entity's cell becomes the corner of the turned cells.
        public void RotateAround(int pivotX, int pivotY, double degrees)
        {
            // The angle is normalised to 0 to 3 quarter turns. For -90, Round gives -1, -1 % 4 is
            // -1, and adding 4 gives 3. For 450 the result is 1. Math.Round rounds halves to even,
            // so 45 degrees gives 0 turns and 135 gives 2.
            int turns = (((int)Math.Round(degrees / 90)) % 4 + 4) % 4;
            if (turns == 0)
            {
                return;
            }

            var oldCell = Cell;
            var oldCells = _occupiedCells;
            IEnumerable<Cell> turned = _occupiedCells;
            for (int i = 0; i < turns; i++)
            {
                // Each quarter turn maps (x, y) to (pivotX - (y - pivotY), pivotY + (x - pivotX)).
                // With pivot (0, 0), the cell (2, 1) becomes (-1, 2). ToList evaluates each turn
                // at once, before the fields are replaced.
                turned = turned.Select(each => Cell.GetCell(pivotX - (each.Y - pivotY), pivotY + (each.X - pivotX))).ToList();
            }

            // The turned cells are added back one at a time, in the same way Flip builds its set.
            var absolute = new CellSet(0, 0, 0, 0, 0, 0);
            foreach (var each in turned)
            {
                absolute.Add(each.X, each.Y, 1, 1, 0, 1);
            }

            var bounds = absolute.Bounds;
            // The new position is the corner of the turned bounds, so the old position's fraction
            // is lost.
            _x = bounds.X;
            _y = bounds.Y;
            // Subtracting the corner makes the occupation relative again, so UpdateOccupiedCells,
            // using Cell equal to that corner, gives back exactly the turned cells.
            _occupation = absolute.Translated(-bounds.X, -bounds.Y);
            UpdateOccupiedCells();
            ReportMoved(oldCell, oldCells);
        }

        // Mirrors the occupation across its diagonal, so a footprint of 3 by 1 becomes 1 by 3 at
        // the same cell; flipping twice restores it.
        public void Flip()
        {
            var oldCells = _occupiedCells;
            var flipped = new CellSet(0, 0, 0, 0, 0, 0);
            // Mirrors the relative cells rather than the absolute ones, so the entity's own cell
            // stays fixed.
            foreach (var each in _occupation)
            {
                var mirrored = each.Flipped();
                flipped.Add(mirrored.X, mirrored.Y, 1, 1, 0, 1);
            }

            _occupation = flipped;
            // Flipped only toggles, so it tells whether an odd number of flips has been applied.
            Flipped = !Flipped;
            UpdateOccupiedCells();
            ReportCellsChanged(oldCells);
            foreach (var listener in _owner.GetModules<ISpatialStateListener>())
            {
                listener.OnSpatialFlipped(oldCells);
            }
        }

        public Cell ToLocal(Cell cell)
        {
            var origin = Cell;
            // The inverse of ToGlobal, based on the floored Cell. With origin (1, 1), the grid
            // cell (3, 4) becomes the local cell (2, 3).
            return cell.Translated(-origin.X, -origin.Y);
        }

        public Cell ToGlobal(Cell cell)
        {
            var origin = Cell;
            return cell.Translated(origin.X, origin.Y);
        }

        public bool Occupies(Cell cell)
        {
            // Checks the absolute cells, so the cell passed in must be in grid coordinates.
            return _occupiedCells.Contains(cell);
        }

        private void UpdateOccupiedCells()
        {
            var origin = Cell;
            _occupiedCells = _occupation.Translated(origin.X, origin.Y);
        }

        private void ReportMoved(Cell oldCell, CellSet oldCells)
        {
            // The manager is updated first, so listeners that query by cell find the entity in its
            // new cells.
            ReportCellsChanged(oldCells);
            foreach (var listener in _owner.GetModules<ISpatialStateListener>())
            {
                listener.OnSpatialMoved(oldCell, Cell, oldCells);
            }
        }

        private void ReportCellsChanged(CellSet oldCells)
        {
            // Only the concrete EntityManager tracks cells. When the owner has no manager, or a
            // manager of another type, the change goes untracked.
            var manager = _owner.EntityManager as EntityManager;
            if (manager != null)
            {
                manager.UpdateCells(_owner, oldCells);
            }
        }
    }
}
