/*
 * Message carrying a set of cells flagged as invalid, kept as the sequence passed in.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Building
{
    public class ShowInvalidCellsMessage : MessageBase
    {
        public ShowInvalidCellsMessage(object sender, IEnumerable<Cell> cells) : base(sender)
        {
            Cells = cells;
        }

        public IEnumerable<Cell> Cells { get; private set; }
    }
}
