/*
 * Receives SpatialModule's reports after the change has been applied. Each callback gets the cells
 * that were occupied before the change.
 */
using System.Collections.Generic;

namespace GalsaNia.Core.Game.Entities
{
    public interface ISpatialStateListener
    {
        void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells);

        void OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells);

        void OnDeformed(IEnumerable<Cell> oldOccupiedCells);
    }
}
