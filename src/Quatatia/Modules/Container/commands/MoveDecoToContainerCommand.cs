/*
 * Moves a placed decoration from the park into a deco storage chamber. ExecuteCommand adds the
 * decoration's data provider to the chamber module, removes its owner entity from the park's
 * entity manager and publishes ChamberDecoMovedMessage. The request sends the container instance
 * id and the decoration instance id.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using Quatatia.Modules.Container.messages;
using GalsaNia.Quatatia.Modules.Decoration;

namespace Quatatia.Modules.Container.commands
{
	public class MoveDecoToContainerCommand : AbstractCommand
	{
        public override string CommandName
        {
            get { return "moveDecoToContainer"; }
        }

		private DecorationDataProvider _decorationDataProvider;
		private DecoStorageChamberModule _chamberModule;

		public MoveDecoToContainerCommand(DecorationDataProvider decoDataProvider, DecoStorageChamberModule chamberModule)
		{
			_decorationDataProvider = decoDataProvider;
			_chamberModule = chamberModule;
		}

		protected override void ExecuteCommand()
		{
			// The provider is handed to the chamber before its owner entity is removed.
			_chamberModule.AddDeco(_decorationDataProvider);
			// The entity is removed through its own entity manager.
			_decorationDataProvider.Owner.EntityManager.RemoveEntity(_decorationDataProvider.Owner);
			_messageBus.Publish(new ChamberDecoMovedMessage(this));
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("container_instance_id", _chamberModule.Data.ContainerInstanceId);
			data.Add("decoration_instance_id", _decorationDataProvider.Data.id);
		}
	}
}
