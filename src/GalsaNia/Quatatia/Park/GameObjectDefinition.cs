/*
 * Footprint and component data for one object type. Each entity's spatial module gets a clone of
 * occupation, blockingCells goes to a path blocker, and Components become render states.
 */
using GalsaNia.Core.Game;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park
{
    public class GameObjectDefinition
    {
        public CellSet occupation;
        public CellSet ValidCells;
        public CellSet EntranceCells;
        public List<GameObjectComponentRef> Components { get; set; }
        public string type;
        public CellSet blockingCells;

        public GameObjectDefinition()
        {
        }
    }
}
