/*
 * Placement module that reports occupied cells and invalid cells with their reasons, and handles
 * cancel and commit.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;

public interface IPlacableModule
{
    IEnumerable<Cell> GetInvalidCells(out IEnumerable<NotPlacableReason> reasons);
    IEnumerable<Cell> GetOccupiedCells();
    void PlacementCanceled();
    void PlacementCommit();
}
