/*
 * Moves a decoration out of a container's deco storage chamber onto a park entity, building on the
 * pending reward grant. ExecuteCommand runs the base step, then copies the chamber decoration's
 * charge time, rewards, use count, decoration id and instance id onto the entity's
 * DecorationDataProvider. It then removes the decoration from the first deco storage chamber and
 * publishes ChamberDecoMovedMessage. The request carries the placement cell, rotation and scale
 * with the container and decoration ids.
 */
using System.Collections.Generic;
using System.Linq;
using Quatatia.Modules.Container.messages;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Decoration.Commands;
using GalsaNia.Quatatia.Park;
using Galsania.Quatatia.WebServices.DataTransfer;


namespace Quatatia.Modules.Container.commands
{
    public class MoveChamberDecoToParkCommand : global::Alvario.Stonies.Modules.PendingRewards.GrantPendingRewardCommand
	{
		private ContainerModule _container;
		private VODecoStorageChamber _chamber;
		private VOChamberDeco _chamberDeco;

		/// <summary>
		/// The chamber is not passed in; ExecuteCommand looks it up.
		/// </summary>
		public MoveChamberDecoToParkCommand(string name, ParkObjectDataProvider entity, ContainerModule container, VOChamberDeco chamberDeco, string sound = null)
			: base(name, entity, sound)
		{
			_container = container;
			_chamberDeco = chamberDeco;
		}

		protected override void ExecuteCommand()
		{
			base.ExecuteCommand();
			// Entities without a DecorationDataProvider still lead to the chamber removal and the
			// message below.
			var entityDecorationDataProvider = _entity.Owner.GetModule<DecorationDataProvider>();
			if (entityDecorationDataProvider != null)
			{
				entityDecorationDataProvider.Data.next_charge_time = _chamberDeco.next_charge_time;
				entityDecorationDataProvider.Data.next_rewards = _chamberDeco.next_rewards;
                entityDecorationDataProvider.Data.times_used = _chamberDeco.times_used;
                entityDecorationDataProvider.Data.decoration_id = _chamberDeco.decoration_id;
                // The park entity takes over the chamber decoration's instance id, so both refer
                // to the same decoration.
                entityDecorationDataProvider.Data.id = _chamberDeco.Id;
			}
			// Takes the first deco storage chamber in the container; if there is none, the
			// decoration stays in the list.
			_chamber = _container.Data.Chambers.FirstOrDefault(c => c.Type == ContainerChamberType.DecoStorage) as VODecoStorageChamber;
			if (_chamber != null)
			{
				// Removes by reference, so it must be the same VOChamberDeco instance the chamber
				// holds.
				_chamber.Decorations.Remove(_chamberDeco);
			}
			_messageBus.Publish(new ChamberDecoMovedMessage(this));
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			// Placement is read from the entity's current data, so position, rotation and scale
			// must be set before the request is built.
			data.Add("cell_x", _entity.Data.cell_x);
			data.Add("cell_y", _entity.Data.cell_y);
			data.Add("rotation", _entity.Data.Rotation);
			data.Add("scale", _entity.Data.Scale);
			data.Add("container_instance_id", _container.Id);
			data.Add("decoration_instance_id", _chamberDeco.Id);
		}

        public override string CommandName
        {
            get { return "moveChamberDecoToPark"; }
        }

		/// <summary>
		/// The base result handling is not called, so the server result is dropped.
		/// </summary>
		public override void ActionDone(ExecutionBatchResult result)
		{
			// We need to ignore the resulting update park command
		}
	}
}
