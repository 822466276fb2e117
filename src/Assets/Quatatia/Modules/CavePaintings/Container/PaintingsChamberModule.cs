/*
 * Tracks whether the paintings chamber needs the player's attention and shows or hides a
 * cave-paintings pin on its owner entity to match. ActionRequired is set at construction when the
 * chamber data flags a first action and the user's EvoLevel is at least 3. It is also set when a
 * NewEpochReachedMessage arrives whose EpochLevel matches some painting template's EvoLevel.
 * UpdateSimulation reads the flag on each call to toggle the pin, and OpenChamber publishes a
 * Navigate message for the chamber window and clears the flag.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.User;
using Quatatia.Modules.CavePaintings;
using Quatatia.Modules.CavePaintings.Container;
using Quatatia.Modules.CavePaintings.Paintings;

using GalsaNia.Core.Game.Entities;

using UnityEngine;

using Quatatia.Modules.Container.ui;

using Quatatia.Modules.Container;
using Quatatia.Modules.CavePaintings.UI;

namespace Assets.Quatatia.Modules.CavePaintings.Container
{
	public class PaintingsChamberModule : IGameEntityModule, IContainerChamberModule, ISimulationListener
	{
        public bool ActionRequired { get; private set; }

		private VOPaintingsChamber _data;
		private IMessageBus _messageBus;

        /// <summary>
        /// A single pin instance is kept, so ShowPin and HidePin always refer to the same config.
        /// </summary>
        readonly PinConfig _newThemeAvailablePin = new PinConfig("pin_cave_paintings", PinBaseType.Info, float.PositiveInfinity) { IconName = "pin_cave", Depth = 2, SpawnPinsForAssignedEmployees = false };

		public PaintingsChamberModule (VOPaintingsChamber chamber)
		{
			_data = chamber;

			_messageBus = ServiceLocator.Instance.GetService<IMessageBus>();

			_messageBus.Subscribe<NewEpochReachedMessage>(OnReachedNewEpoch);

            _newThemeAvailablePin.IconName = "pin_cave";

            // Example: FirstActionRequired true with EvoLevel 2 leaves ActionRequired false; with
            // EvoLevel 3 or higher it becomes true.
            if (chamber.FirstActionRequired && ServiceLocator.Instance.GetService<IUserManager>().User.EvoLevel >= 3)
            {
                ActionRequired = true;
            }
		}

        public global::Quatatia.Modules.Container.IContainerChamber Data
        {
            get { return _data; }
        }

        /// <summary>
        /// Always false, so the pin depends on ActionRequired alone.
        /// </summary>
        public bool NewContent
        {
            get { return false; }
        }

		public GameEntity Owner {
			get;
			set;
		}

		/// <summary>
		/// Owner must be set and carry a PinModule before the first call, because both are used
		/// without checks.
		/// </summary>
		public void UpdateSimulation ()
		{
			if (ActionRequired || NewContent) {							
				Owner.GetModule<PinModule>().ShowPin(_newThemeAvailablePin);
			}else{
				Owner.GetModule<PinModule>().HidePin(_newThemeAvailablePin);
			}			
		}

        public void AdvanceSimulation(ParkState parkState)
        {
        }

		private void OnReachedNewEpoch (NewEpochReachedMessage msg)
		{
			List<VOPaintingTemplate> paintingTemplates = ServiceLocator.Instance.GetService<IPaintingsManager>().GetPaintingTemplates ();
			// Example: reaching epoch 4 sets the flag only if at least one template has EvoLevel
			// 4. This handler never clears the flag.
			if (paintingTemplates.Any (t => t.EvoLevel == msg.EpochLevel)) {
				ActionRequired = true;
			}
		}

	    public void OpenChamber ()
        {
            ChamberWindowAction _paintingsChamberWindowAction = new ChamberWindowAction(Owner.GetModule<ContainerModule>(), _data);
            ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish<Navigate>(new Navigate(this, typeof(PaintingsChamberWindow), NavigateAction.Show, WindowMode.RessourcesUsable, _paintingsChamberWindowAction,false));
			// Cleared after publishing, so the next UpdateSimulation hides the pin.
			ActionRequired = false;
		}
	}
}
