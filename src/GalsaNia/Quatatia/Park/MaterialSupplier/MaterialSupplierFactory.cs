/*
 * Builds material supplier entities by attaching the data provider and the modules that depend on
 * it, in a fixed order. The constructor stores the injected services and resolves the others from
 * the service locator once, so those must be registered before the factory is built. AddModules
 * creates the data provider first and sets the empty renderer state if no quarries are left. It
 * then wires the harvest, energy, help, info, assignment, path blocking, wobble, placement and pin
 * modules around that provider, and ends by applying the definition's blocking cells.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Energy;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Items.Food;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.PlayerHelp;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Effects;

namespace GalsaNia.Quatatia.Park.MaterialSupplier
{
    public class MaterialSupplierFactory : GenericFactory<VOMaterialSupplierTemplate, VOMaterialSupplier>
    {

        private IInstanceManager _instanceManager;
        private IEnergyProvider _energyProvider;
        private ICoroutineStarter _coroutineStarter;
        private IFoodManager _foodManager;
        private IProductManager _productManager;
        private IEvoLevelProvider _evoManager;
        private IPaymentManager _paymentManager;
        private IInputManager _inputManager;
        private IExtensionManager _extensionManager;

        #region implemented abstract members of Factory
        public MaterialSupplierFactory(IInstanceManager instanceManager, IMessageBus messageBus, IBatchManager executionBatchManager, ISoundManager soundManager, IEnergyProvider energyProvider, ICoroutineStarter coroutineStarter)
            : base(messageBus, "material", executionBatchManager, soundManager)
        {
            _instanceManager = instanceManager;
            _energyProvider = energyProvider;
            _coroutineStarter = coroutineStarter;

            var serviceLocator = ServiceLocator.Instance;
            _foodManager = serviceLocator.GetService<IFoodManager>();
            _productManager = serviceLocator.GetService<IProductManager>();
            _evoManager = serviceLocator.GetService<IEvoLevelProvider>();
            _paymentManager = serviceLocator.GetService<IPaymentManager>();
            _inputManager = serviceLocator.GetService<IInputManager>();
            _extensionManager = serviceLocator.GetService<IExtensionManager>();
        }

        protected override void AddModules(GameEntity entity, VOMaterialSupplierTemplate template, VOMaterialSupplier data, GameObjectDefinition gameObjectDefinition)
        {
            base.AddModules(entity, template, data, gameObjectDefinition);

            var dataProvider = new MaterialSupplierDataProvider(entity, template, data, _messageBus, _productManager);
            entity.AddModule(dataProvider);
            // Sets the empty visual at creation so an exhausted supplier does not first appear
            // full; empty_finished is chosen when the renderer defines it.
            if (dataProvider.Data.quarries_left <= 0)
            {
                if (entity.Renderer.HasState("empty_finished"))
                {
                    entity.Renderer.State = "empty_finished";
                }
                else
                {
                    entity.Renderer.State = "empty";
                }
            }
            // The energy and help modules share this harvest module, so it must exist before them.
            HarvestMaterialSupplierModule harvestModule = new HarvestMaterialSupplierModule(entity, dataProvider, _messageBus, _productManager, _evoManager);
            entity.AddModule(harvestModule);
            entity.AddModule(new UseEnergyModule(_energyProvider, harvestModule, _messageBus, _coroutineStarter));
            entity.AddModule(new PlayerHelpModule(harvestModule, _messageBus, _coroutineStarter));
            entity.AddModule(new MaterialSupplierIngameInfoModule(dataProvider, _messageBus, _paymentManager));

            // Default worker animation, replaced by the worker activity of the renderer's
            // 'working' state when that state exists.
            var workingAnimation = "lumbering_working";
            if (entity.Renderer.HasState("working"))
            {
                var r = entity.Renderer as MeshRenderModule;
                workingAnimation = r.GetStateInfo("working").WorkerActivity;
            }
            // The data provider fills both working place roles of the assignment module.
            entity.AddModule(new WorkingPlaceAssignmentModule(dataProvider, dataProvider, _instanceManager.Current.PathNetwork, workingAnimation, _messageBus, _foodManager));

            entity.AddModule(new PathBlockerModule(_instanceManager.Current.PathNetwork));

            // wobble
            float wobbleDuration = 0.1f;
            // The click duration is divided by 1000, so 500 gives a wobble of 0.5; without that
            // interface the wobble lasts 0.1.
            if (dataProvider is IPlayerHelpTarget)
            {
                wobbleDuration = (dataProvider as IPlayerHelpTarget).ClickDuration / 1000f;
            }
            entity.AddModule(new GameEntityWobbleModule(EntityEffectValues.BUILDING_WOBBLE_MAGNITUDE, wobbleDuration));

            // Placement is only added in the player's own park.
            if (_instanceManager.IsOwn)
            {
                entity.AddModule(new EntityPlacementModule(_inputManager, false, _messageBus, _paymentManager));
            }

            entity.AddModule(new MaterialSupplierPlacableModule(entity, _instanceManager));

            entity.AddModule(new PinModule(_messageBus, _instanceManager));

            // set blocking
            CellSet blocking = entity.GetModule<GameObjectDefinition>().blockingCells;
            // The path blocker was added above, so the cells are applied whenever the definition
            // provides them.
            if (entity.HasModule<PathBlockerModule>() && blocking != null)
            {
                entity.GetModule<PathBlockerModule>().SetBlockingCells(blocking);
            }
        }
    }
    #endregion

}
