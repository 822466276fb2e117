/*
 * Builds decoration entities for the "decoration" factory category, following the same
 * GenericFactory pattern as buildings but with a smaller module set. That set is placement (own
 * park only), construction placement, wobble, a data provider chosen by decoration type, and a pin
 * module. ModifyData only fills in a missing decoration id from the template.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game.Input;

namespace GalsaNia.Quatatia.Park.Factories
{
    public class DecorationFactory : GenericFactory<VODecorationTemplate, VODecoration>
    {

        private IInstanceManager _instanceManager;
        private IInputManager _inputManager;

        public DecorationFactory(IMessageBus messageBus, IBatchManager executionBatchManager, ISoundManager soundManager, IInstanceManager instanceManager, IInputManager inputManager) : base(messageBus, "decoration", executionBatchManager, soundManager)
        {
            _instanceManager = instanceManager;
            _inputManager = inputManager;
        }

        protected override void AddModules(GameEntity entity, VODecorationTemplate template, VODecoration data, GameObjectDefinition gameObjectDefinition)
        {
            base.AddModules(entity, template, data, gameObjectDefinition);

            if (_instanceManager.IsOwn)
            {
                // Unlike buildings, every decoration type can be placed in the player's own park,
                // and the placement module gets true where BuildingFactory passes false.
                entity.AddModule(new EntityPlacementModule(_inputManager, true, _messageBus));
            }

            entity.AddModule(new ConstructionPlacableModule(entity, _instanceManager));
            entity.AddModule(new GameEntityWobbleModule(EntityEffectValues.DECORATION_WOBBLE_MAGNITUDE, 0.1f));

            // Only Object and TimeSkip decorations get a data provider; any other DecorationType
            // gets none.
            if (template.DecorationType == DecorationType.Object)
            {
                DecorationDataProvider dataProvider = new DecorationDataProvider(entity, template, data, _messageBus);
                entity.AddModule(dataProvider);
            }
            else if(template.DecorationType == DecorationType.TimeSkip)
            {
                var dataProvider = new TimeSkipDecoDataProvider(entity, template, data, _messageBus);
                entity.AddModule(dataProvider);
            }

            entity.AddModule(new PinModule(_messageBus, _instanceManager));
        }

        protected override void ModifyData(VODecorationTemplate template, VODecoration data)
        {
            base.ModifyData(template, data);

            // An existing decoration id is kept; only a null or empty one is replaced by the
            // template id.
            if (string.IsNullOrEmpty(data.decoration_id))
            {
                data.decoration_id = template.id;
            }
        }
    }
}
