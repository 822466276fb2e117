using System;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Building
{
    // Asks for move arrows around the cells, on the free sides only; no cells and no directions
    // clear them.
    public class ShowMoveArrowsMessage : MessageBase
    {
        [Flags]
        public enum Direction
        {
            None = 0,
            North = 1,
            South = 2,
            West = 4,
            East = 8
        }

        public ShowMoveArrowsMessage(object sender, IEnumerable<Cell> cells, Direction directions) : base(sender)
        {
            Cells = cells;
            Directions = directions;
        }

        public IEnumerable<Cell> Cells { get; private set; }

        public Direction Directions { get; private set; }
    }
}
