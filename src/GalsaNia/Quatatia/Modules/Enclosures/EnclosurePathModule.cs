/*
 * Extends the working-place path module for enclosures, blocking inner cells for the enclosure
 * path group and opening the entrance cells for the entrance group.
 */
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
	public class EnclosurePathModule : WorkingPlacePathModule
	{
		private CellSet _entranceCells;

		public EnclosurePathModule(PathNetwork pathNetwork, CellSet innerCells, CellSet entranceCells) : base(pathNetwork, PathNetwork.PathGroups.Enclosure, innerCells)
		{
			_entranceCells = entranceCells;
		}

		protected override void BlockPath()
		{
			base.BlockPath();
			
			// Entrance cells are stored relative to the entity and are shifted by its position,
			// e.g. entrance (1,0) on an owner at (10,5) becomes (11,5).
			_pathNetwork.SetAccessibleCells(_entranceCells.Translated((int)Owner.Spatial.X, (int)Owner.Spatial.Y),
				PathNetwork.PathGroups.EnclosureEntrance);
		}
	}
}
