/*
 * Builds enclosure entities by adding their modules on top of the generic factory's modules.
 * Placement is added only in the player's own park. Path modules block the enclosure's inner cells
 * and open its entrances. The data provider is created before the container module, because the
 * container receives it in its constructor.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Core.Game.Input;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
    public class EnclosureFactory : GenericFactory<VOEnclosureTemplate, VOEnclosure>
    {
        private IInstanceManager _instanceManager;
        private IInputManager _inputManager;

        public EnclosureFactory(IInstanceManager instanceManager, IMessageBus messageBus, IBatchManager executionBatchManager, ISoundManager soundManager, IInputManager inputManager)
            : base(messageBus, "enclosure", executionBatchManager, soundManager)
        {
            _instanceManager = instanceManager;
            _inputManager = inputManager;
        }

        protected override void AddModules(GameEntity entity, VOEnclosureTemplate enclosure, VOEnclosure data,
            GameObjectDefinition gameObjectDefinition)
        {
            base.AddModules(entity, enclosure, data, gameObjectDefinition);

	        // Only the player's own park gets the placement module; the enclosure cannot be
	        // rotated.
	        if (_instanceManager.IsOwn)
	        {
		        entity.AddModule(new EntityPlacementModule(_inputManager, rotatable: false, bus: _messageBus));
	        }
	        
	        entity.AddModule(new ConstructionPlacableModule(entity, _instanceManager));

            entity.AddModule(new PathBlockerModule(_instanceManager.Current.PathNetwork));

            // Valid cells and entrance cells come from the game object definition and are passed
            // on to the path module.
            entity.AddModule(new EnclosurePathModule(_instanceManager.Current.PathNetwork, gameObjectDefinition.ValidCells, gameObjectDefinition.EntranceCells));


	        EnclosureDataProvider dataProvider = new EnclosureDataProvider(entity, enclosure, data);
	        entity.AddModule(dataProvider);

	        // The container shares the data provider, whose Removable check asks this module for
	        // any animal.
	        EnclosureContainerModule enclosureContainerModule = new EnclosureContainerModule(entity, gameObjectDefinition.ValidCells, dataProvider, _messageBus);
	        entity.AddModule(enclosureContainerModule);
        }
    }
}
