/*
 * Creates a building through the base entity command, then has the owner's storage module, if it
 * has one, recalculate its storage space.
 */
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Storage.Commands
{
	public class CreateStorageBuildingCommand : CreateEntityCommand
	{
		public CreateStorageBuildingCommand (string name, BuildingDataProvider entity, string sound = null) : base (name, entity, sound)
		{
		}

		protected override void ExecuteCommand ()
		{
			base.ExecuteCommand ();

			// Owners without a storage module get only the base creation.
			if (_entity.Owner.HasModule<StorageModule>())
			{
				_entity.Owner.GetModule<StorageModule>().UpdateStorageSpace();
			}
		}
	}
}
