/*
 * Command that asks for a decoration to be deleted from a deco storage chamber. The request
 * identifies the decoration by container instance id, chamber id and decoration instance id.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;

namespace Quatatia.Modules.Container.commands
{
	public class RemoveChamberDecoCommand : AbstractCommand
	{
		private VOChamberDeco _deco;
		private DecoStorageChamberModule _chamber;
		
		public RemoveChamberDecoCommand(VOChamberDeco deco, DecoStorageChamberModule chamber)
		{
			_deco = deco;
			_chamber = chamber;
		}

        public override string CommandName
        {
            get { return "deleteDecoFromChamber"; }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
			// Unlike the collect and move commands, this one also sends the chamber id.
			data.Add("container_instance_id", _chamber.Data.ContainerInstanceId);
			data.Add("chamber_id", _chamber.Data.Id);
			data.Add("decoration_instance_id", _deco.Id);
        }

        protected override void ExecuteCommand()
        {

        }
	}
}
