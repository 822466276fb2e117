/*
 * Builds field entities and attaches the modules a field needs. AddModules runs the base setup,
 * then the FieldDataProvider and the employee assignment and path modules built on it. It adds
 * pins, placement only in the player's own instance, and construction placement. Blocking cells
 * are set last. Product, payment and food services come from ServiceLocator when the factory is
 * built; the other services are passed in.
 */
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Food;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Commands;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices.Batches;

namespace GalsaNia.Quatatia.Modules.Agriculture.Park
{
    public class FieldFactory : GenericFactory<VOFieldTemplate, VOField>
    {
        private readonly IInstanceManager _instanceManager;
        private readonly IProductManager _productManager;
        private readonly IPaymentManager _paymentManager;
        private readonly IInputManager _inputManager;
        private readonly IFoodManager _foodManager;

        public FieldFactory(IInstanceManager instanceManager, IMessageBus messageBus, IBatchManager executionBatchManager, ISoundManager soundManager, IInputManager inputManager) : base(messageBus, "field", executionBatchManager, soundManager)
        {
            _instanceManager = instanceManager;
            _inputManager = inputManager;

            // Looked up once here and held in readonly fields, so every field this factory builds
            // shares these instances.
            _productManager = ServiceLocator.Instance.GetService<IProductManager>();
            _paymentManager = ServiceLocator.Instance.GetService<IPaymentManager>();
            _foodManager = ServiceLocator.Instance.GetService<IFoodManager>();
        }

        protected override void AddModules(GalsaNia.Core.Game.Entities.GameEntity entity, VOFieldTemplate field, VOField data, GameObjectDefinition gameObjectDefinition)
        {
            base.AddModules(entity, field, data, gameObjectDefinition);

            // FieldDataProvider reads seed state from the product manager in its constructor,
            // which is why it receives the service here.
            var fieldModule = new FieldDataProvider(entity, field, data, _productManager, _messageBus, _paymentManager);
            entity.AddModule(fieldModule);

            // The field module fills two constructor arguments. The path network comes from the
            // instance that is current when the entity is built.
            entity.AddModule(new Employees.WorkingPlaceAssignmentModule(fieldModule, fieldModule, _instanceManager.Current.PathNetwork, "working", _messageBus, _foodManager));

            entity.AddModule(new WorkingPlacePathModule(_instanceManager.Current.PathNetwork, PathNetwork.PathGroups.AssignedDudes, null));

            entity.AddModule(new PinModule(_messageBus, _instanceManager));

            // Only the player's own instance lets fields be moved by input.
            if (_instanceManager.IsOwn)
            {
                entity.AddModule(new EntityPlacementModule(_inputManager, false, _messageBus));
            }

            entity.AddModule(new ConstructionPlacableModule(entity, _instanceManager));

            // Runs after all modules are added.
            SetBlockingCells(entity);
        }
    }
}
