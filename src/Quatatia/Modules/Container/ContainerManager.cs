/*
 * Service for container lookups and for moving decorations between the park and a deco storage
 * chamber. Templates come from ContainerFactory, and placed containers and decorations come from
 * IInstanceManager: most queries use the Own instance, MoveDecoToCave uses Current. MoveDecoToPark
 * and DecoPlacedInPark move a decoration in two steps. The first stores the pending decoration and
 * container and starts a placement input mode. When the placement is submitted, the second sends
 * the server command and clears the pending state. Unlock checks compare the user's EvoLevel with
 * a template's minimum level.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using System.Collections.Generic;
using GalsaNia.Quatatia.User;
using Alvario.Stonies.UI;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using Quatatia.Modules.Container.commands;

namespace Quatatia.Modules.Container
{
	public class ContainerManager : InitializableService, IContainerManager
	{
		private IFactoryManager _factoryManager;
		/// <summary>
		/// The one pending park move, set by MoveDecoToPark and cleared after DecoPlacedInPark
		/// sends its command; a second MoveDecoToPark before submission overwrites it.
		/// </summary>
		private MoveDecoInfo _moveDecoInfo;

		public ContainerManager(IMessageBus messageBus, IFactoryManager factoryManager) : base(messageBus)
		{
			_factoryManager = factoryManager;
		}

		public override int PriorityNum {
			get {
				return 3;
			}
		}

		public override InitPriority Priority {
			get {
				return InitPriority.Late;
			}
		}

		/// <summary>
		/// Recomputed from the factory on each access; nothing is cached, so every lookup below
		/// enumerates all container templates again.
		/// </summary>
		public IEnumerable<VOContainerTemplate> ContainerTemplates {
			get {
				return _factoryManager.GetFactory<ContainerFactory>().Templates.GetTemplates().Cast<VOContainerTemplate>();
			}
		}

		protected override void InitializeSelf()
		{
			// Nothing to prepare, so the service only marks itself initialized.
			if (!IsInitialized) {
				IsInitializedSelf = true;
			}
		}

		protected override void DeInitializeSelf()
		{

		}

		/// <summary>
		/// Gets the chamber templates of a container.
		/// </summary>
		/// <returns>The chamber templates.</returns>
		/// <param name="containerId">Container identifier.</param>
		public List<IContainerChamberTemplate> GetChamberTemplates(string containerId)
		{
			// Returns null when no template has this id, and the template's own list otherwise,
			// not a copy.
			VOContainerTemplate template = ContainerTemplates.FirstOrDefault(t => t.id.Equals(containerId));
			if (template != null) {
				return template.Chambers;
			}

			return null;
		}

		public IContainerChamberTemplate GetChamberTemplate(string containerId, string chamberId) {
			VOContainerTemplate template = ContainerTemplates.FirstOrDefault(t => t.id.Equals(containerId));
			if (template != null) {
				// First chamber template with a matching id, or null if either the container or
				// the chamber is unknown.
				return template.Chambers.FirstOrDefault(c => c.Id.Equals(chamberId));
			}
			return null;
		}

		public IContainerChamberTemplate GetChamberTemplate(string containerId, ContainerChamberType type) {
			VOContainerTemplate template = ContainerTemplates.FirstOrDefault(t => t.id.Equals(containerId));
			if (template != null)
			{
				// First chamber template of the given type, or null.
				return template.Chambers.FirstOrDefault(c => c.Type == type);
			}
			return null;
		}

		public bool ChamberUnlockable(IContainerChamberTemplate template) {
			// The template must not be null; for example, a user at EvoLevel 5 can unlock a
			// chamber whose MinEvoLevel is 5 but not one at 6.
			if (ServiceLocator.Instance.GetService<IUserManager>().User.EvoLevel >= template.MinEvoLevel)
			{
				return true;
			}
			return false;
		}

		public bool ChamberUnlockable(VOContainer container, string chamberId) {
			IContainerChamberTemplate template = GetChamberTemplate(container.container_id, chamberId);
			return ChamberUnlockable(template);
		}

		public bool ContainerHasChamber(string containerId, string chamberId)
		{
			// Scans the user's own park for containers built from this template and returns true
			// as soon as one holds a chamber record with this id.
			IEnumerable<GameEntity> containers = ServiceLocator.Instance.GetService <IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.CONTAINER).Where(e => e.GetModule<ContainerModule>().Data.container_id.Equals(containerId));
			if (containers != null && containers.Count() > 0)
			{
				foreach (GameEntity entity in containers)
				{
					IContainerChamber chamber = entity.GetModule<ContainerModule>().Data.Chambers.FirstOrDefault(c => c.Id.Equals(chamberId));
					if (chamber != null) {
						return true;
					}
				}
			}
			return false;
		}

		public bool ContainerUsable(string containerId)
		{
			int evoLevel = ServiceLocator.Instance.GetService<IUserManager>().User.EvoLevel;
			IEnumerable<GameEntity> containers = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.CONTAINER).Where(e => e.GetModule<ContainerModule>().Data.container_id.Equals(containerId));
			VOContainerTemplate containerTemplate = ContainerTemplates.FirstOrDefault(c => c.id.Equals(containerId));
			// Usable means the user owns at least one such container and has reached the
			// template's minimum evo level.
			if (containers != null && containers.Count() > 0 && containerTemplate.MinEvolevel <= evoLevel)
			{
				return true;
			}
			return false;
		}

		public void MoveDecoToPark(string decorationId, ContainerModule container) {
			VODecoStorageChamber storage = container.Owner.GetModule<DecoStorageChamberModule>().Data as VODecoStorageChamber;

			// Takes the first stored decoration whose template has this construction plan id, or
			// null if none matches.
			VOChamberDeco deco = storage.Decorations.FirstOrDefault(d => d.Template.construction_plan_id.Equals(decorationId));
			_moveDecoInfo = new MoveDecoInfo() {
				Decoration = deco,
				Container = container
			};

			IConstructionManager construction = ServiceLocator.Instance.GetService<IConstructionManager>();
			IInputManager inputManager = ServiceLocator.Instance.GetService<IInputManager>();

			// The placement mode is started for the construction plan; the placed entity reaches
			// DecoPlacedInPark through OnSubmit.
			ConstructionPlacementInputMode placement = new ConstructionPlacementInputMode(construction, decorationId, true, false);
			inputManager.StartInputMode(placement);
			placement.OnSubmit += (entity) => DecoPlacedInPark(entity);
		}

		private void DecoPlacedInPark(GameEntity entity) {
			// A submission with no pending move is ignored.
			if (_moveDecoInfo == null) {
				return;
			}
			ParkObjectDataProvider modu = entity.GetModule<ParkObjectDataProvider>();

			//send command to server
			MoveChamberDecoToParkCommand command = new MoveChamberDecoToParkCommand("createDecoration",modu,_moveDecoInfo.Container,_moveDecoInfo.Decoration);
			command.ConstructionId = _moveDecoInfo.Decoration.Template.construction_plan_id;
			// The new park decoration reuses the stored decoration's Id, which is what lets
			// DecoInCave and DecoInPark match the two sides.
			command.NewId = _moveDecoInfo.Decoration.Id;
			command.Execute();
			_moveDecoInfo = null;
		}

		public void MoveDecoToCave(DecorationDataProvider parkDeco) {
			//search for container with deco module
			GameEntity container = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.CONTAINER).Where(b => b.GetModule<ContainerModule>().Data.Chambers.Any(c => c.Type == ContainerChamberType.DecoStorage)).FirstOrDefault();
			if (container != null)
			{
				DecoStorageChamberModule module = container.GetModule<DecoStorageChamberModule>();
				if (module != null) {
					// A free slot sends MoveDecoToContainerCommand; otherwise the user sees a
					// slots-full popup and the decoration stays.
					if (module.HasDecoSlotAvailable(parkDeco.Data.decoration_id))
					{
						MoveDecoToContainerCommand command = new MoveDecoToContainerCommand(parkDeco, module);
						command.Execute();
					}
					else {
						_bus.Publish(new ShowTextMessage(this, Loca.Get("popup_deco_slots_full_content"), title: Loca.Get("popup_deco_slots_full_title"), icon: "error"));
					}
				}
			}
		}

		/// <summary>
		/// Finds the stored decoration in the user's own containers that has the same id as the
		/// park decoration, or returns null.
		/// </summary>
		public VOChamberDeco DecoInCave(DecorationDataProvider parkDeco) {
			IEnumerable<GameEntity> containers = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.CONTAINER).Where(c => c.GetModules<DecoStorageChamberModule>() != null);
			if(containers != null) {
				foreach (GameEntity container in containers) {
					DecoStorageChamberModule storageChamber = container.GetModule<DecoStorageChamberModule>();
					if(storageChamber != null && storageChamber.Data is VODecoStorageChamber) {
						foreach (VOChamberDeco cDeco in (storageChamber.Data as VODecoStorageChamber).Decorations) {
							if (cDeco.Id.Value.Equals(parkDeco.Id))
							{
								return cDeco;
							}
						}
					}
				}
			}
			return null;
		}

		public DecorationDataProvider DecoInPark(VOChamberDeco chamberDeco)
		{
			// Does the reverse lookup: the user's own park decoration entity whose id equals the
			// stored decoration's id.
			GameEntity entity = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.DECORATIONS).FirstOrDefault(d => d.GetModule<DecorationDataProvider>().Id.Equals(chamberDeco.Id.Value));
			if (entity == null) {
				return null;
			}
			return entity.GetModule<DecorationDataProvider>();
		}

		/// <summary>
		/// Pairs the decoration being placed with the container it leaves.
		/// </summary>
		private class MoveDecoInfo{
			public VOChamberDeco Decoration;
			public ContainerModule Container;
		}
	}
}
