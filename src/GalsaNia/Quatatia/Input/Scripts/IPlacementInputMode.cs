/*
 * Placement input mode that exposes the cells it occupies and a flip action.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;

namespace GalsaNia.Quatatia.Input.Scripts
{
    public interface IPlacementInputMode : IInputMode
    {
        IEnumerable<Cell> OccupiedCells { get; }

        void Flip();
    }
}
