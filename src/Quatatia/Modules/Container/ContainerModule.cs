/*
 * Entity module that holds a container's template and saved data and reacts to clicks on the
 * container. A click in the user's own park opens ContainerWindow when the user's evo level meets
 * the template minimum, and shows a popup otherwise. A pin action is treated as the same own-park
 * click. ChamberClicked opens the matching chamber module for a chamber present in the data, or
 * shows one of two popups depending on whether IContainerManager says the chamber can be unlocked.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Services;
using Assets.Quatatia.Modules.CavePaintings.Container;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.User;
using Alvario.Stonies.UI;
using GalsaNia.Quatatia.WebServices.Batches;
using System.Linq;
using GalsaNia.Quatatia.Modules.Mongo;
using Quatatia.Modules.Container.commands;
using Quatatia.Modules.Container.highscores;
using Quatatia.Modules.Container.ui;
using Quatatia.Modules.CavePaintings.Paintings;
using Quatatia.Modules.CavePaintings.PaintingParts;

namespace Quatatia.Modules.Container
{
	public class ContainerModule : ParkObjectDataProvider<VOContainerTemplate, VOContainer>, IEntityClickedModule, IPinActionHandler
	{
		private IMessageBus _messageBus;
		private IContainerManager _containerManager;

		public ContainerModule(GameEntity owner, VOContainerTemplate template, VOContainer data, IMessageBus messageBus) : base(owner,template,data, GameEntityTypeStone.CONTAINER) {
			_messageBus = messageBus;
			// Sets the action names for creating, updating and removing a container.
			createAction = "createContainer";
			updateAction = "updateContainer";
			removalAction = "removeContainer";

			// Fetched once here, so IContainerManager must already be registered when a container
			// module is built.
			_containerManager = ServiceLocator.Instance.GetService<IContainerManager>();
		}

		public override CreateEntityCommand CreateEntityCommand()
		{
			// Returns the base command without changes.
			CreateEntityCommand command = base.CreateEntityCommand();

			return command;
		}

		public bool EntityClicked(bool ownPark)
		{
			// Clicks in someone else's park do nothing and return false; true is returned only
			// when the window is opened.
			if (ownPark) {
				if (template.MinEvolevel <= ServiceLocator.Instance.GetService<IUserManager>().User.EvoLevel) {
					ContainerWindowAction action = new ContainerWindowAction(this);
					_messageBus.Publish<Navigate>(new Navigate(this, typeof(Quatatia.Modules.Container.ui.ContainerWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action, false));
					return true;
				}
				//Popup show wrong evo level
				_messageBus.Publish(new ShowTextMessage(this, Loca.Get("popup_higher_evo_level_required_content", "level", template.MinEvolevel.ToString()), Loca.Get("popup_higher_evo_level_required_title"),icon:"error"));
				return false;
			}
			return false;
		}

		public bool AvoidContextMenuWhenHandled {
			get { return true; }
		}

		public System.Type ContextMenu {
			get { return null; }
		}

		/// <summary>
		/// Runs the own-park click, so the evo level check and popup still apply.
		/// </summary>
		public void CommitPinAction(PinConfig config)
		{
			EntityClicked(true);
		}

		#region chamber functions

		public void ChamberClicked(string chamberId) {
			IContainerChamber chamber = Data.Chambers.FirstOrDefault(c=>c.Id.Equals(chamberId));
			//if chamber opened and module exists open chamber
			if (chamber != null) {
				// A chamber present in the data but without a module, such as a plain
				// VOContainerChamber, opens nothing.
				IContainerChamberModule module = Owner.GetModules<IContainerChamberModule>().FirstOrDefault(m=>m.Data.Id.Equals(chamberId));
				if (module != null) {
					module.OpenChamber();
				}
			}else if(_containerManager.ChamberUnlockable(Data,chamberId)){
				//popup Chamber not unlocked, but unlockable
				_messageBus.Publish(new ShowTextMessage(this, Loca.Get("popup_chamber_unlock_content"), Loca.Get("popup_chamber_unlock_title")));
			}else {
				//popup Chamber not unlocked
				_messageBus.Publish(new ShowTextMessage(this, Loca.Get("popup_chamber_not_unlockable_content"), Loca.Get("popup_chamber_not_unlockable_title")));
			}
		}

		#endregion

	}
}
