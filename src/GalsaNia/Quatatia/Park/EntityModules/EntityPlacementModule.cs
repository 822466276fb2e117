/*
 * Handles a long press on a placed entity by switching the input manager into a mode for moving
 * it. A move is refused, with an error popup, while an enclosure's animal collection or a working
 * place still has a worker walking or a completion time set. Otherwise the current input mode is
 * stopped, and a material supplier gets its own move mode when it passes further checks. Any other
 * entity gets a rotate or plain move mode, chosen by the rotatable flag. The method returns true
 * only when a new mode was started.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Animals.Collect;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.PlayerHelp;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Park.EntityModules
{
	public class EntityPlacementModule : IGameEntityModule, IEntityHoldDownModule
	{
		private readonly IInputManager _manager;

		private readonly bool _rotatable;

		private IMessageBus _bus;

		protected readonly IInstanceManager _instanceManager;

		protected readonly IPaymentManager _paymentManager;

		public GameEntity Owner
		{
			get;
			set;
		}

		public EntityPlacementModule(IInputManager manager, bool rotatable, IMessageBus bus)
		{
			_manager = manager;
			_rotatable = rotatable;
			_bus = bus;
		}

		/// <summary>
		/// Only this constructor sets the payment manager; entities built with the other one can
		/// never start the material supplier move.
		/// </summary>
		public EntityPlacementModule(IInputManager manager, bool rotatable, IMessageBus bus, IPaymentManager paymentManager)
		{
			_manager = manager;
			_rotatable = rotatable;
			_bus = bus;
			_paymentManager = paymentManager;
		}

		public bool EntityHeldDown()
		{
			EnclosureContainerModule module = Owner.GetModule<EnclosureContainerModule>();
			if (module != null)
			{
				List<AnimalCollectModule> list = module.GetContainedModules<AnimalCollectModule>().ToList();
				// A worker on the way or a pending completion time blocks the move, so the running
				// collection keeps its enclosure where it is.
				if (list.Exists((AnimalCollectModule cm) => cm.IsWorkerWalking || cm.CompletionTime != null))
				{
					_bus.Publish(new ShowTextMessage(this, Loca.Get("move_forbidden_popup_content"), Loca.Get("move_forbidden_popup_title"), "error"));
					return false;
				}
			}
			if (Owner.HasModule<IWorkingPlace>())
			{
				IEnumerable<IWorkingPlace> modules = Owner.GetModules<IWorkingPlace>();
				if (modules.Any((IWorkingPlace e) => e.IsWorkerWalking || (e.WorkingPlaceData != null && e.WorkingPlaceData.CompletionTime != null)))
				{
					_bus.Publish(new ShowTextMessage(this, Loca.Get("move_forbidden_popup_content"), Loca.Get("move_forbidden_popup_title"), "error"));
					return false;
				}
			}
			// Stopping comes before the supplier checks, so a supplier that fails them still
			// leaves the previous input mode stopped while the method returns false.
			_manager.StopInputMode();
			if (Owner.GetModule<MaterialSupplierDataProvider>() != null)
			{
				// A supplier moves only when its cell is unlocked, its template is movable and its
				// player-help module is not in use.
				if (_paymentManager != null && ServiceLocator.Instance.GetService<IExtensionManager>().IsPositionUnlocked(Owner.Spatial.Cell.X, Owner.Spatial.Cell.Y) && Owner.GetModule<MaterialSupplierDataProvider>().Template.Movable && !Owner.GetModule<PlayerHelpModule>().InUse())
				{
					_manager.StartInputMode(new MoveMaterialSupplierInputMode(Owner, true, _paymentManager));
				}
				else
				{
					return false;
				}
			}
			else
			{
				// The cast to IInputMode lets the conditional pick between the two mode types.
				_manager.StartInputMode(_rotatable ? ((IInputMode)new RotateAndPlaceInputMode(Owner, true)) : ((IInputMode)new MoveEntityInputMode(Owner, true)));
			}
			return true;
		}
	}
}
