/*
 * Builds building entities for the "buildings" factory category. ModifyData fills gaps in a
 * building's saved data from its template, and AddModules attaches the modules that give the
 * building its behaviour. Every building gets construction placement, a pin module, a wobble
 * effect and a BuildingDataProvider, and the rest depends on the template's building_type. Working
 * buildings get one WorkingPlaceAssignmentModule per slot, plus one for upgrades, and PinModule
 * searches these when it mirrors pins onto employees. Slot modules are built only from the slot
 * lists in the data, which ModifyData generates from the template when they are empty.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.EventBuildings;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Items;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Food;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Repair;
using GalsaNia.Quatatia.Modules.Research;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Storage;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Praying;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.Modules.Energy;
using GalsaNia.Core.Util;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game.Input;

namespace GalsaNia.Quatatia.Park.Factories
{
    public class BuildingFactory : GenericFactory<VOBuildingTemplate, VOBuilding>
    {

        private readonly IInstanceManager _instanceManager;
        private readonly IProductManager _productManager;
        private readonly IEnergyProvider _energyProvider;
        private readonly ICoroutineStarter _coroutineStarter;
        private readonly IInputManager _inputManager;
        private readonly IFoodManager _foodManager;
        private readonly IEquipmentManager _equipmentManager;
        private readonly IRepairManager _repairManager;


        public BuildingFactory(IMessageBus messageBus,
            IBatchManager executionBatchManager,
            ISoundManager soundManager,
            IInstanceManager instanceManager,
            IProductManager productManager,
            IEnergyProvider energyProvider,
            ICoroutineStarter coroutineStarter,
            IInputManager inputManager)
            : base(messageBus, "buildings", executionBatchManager, soundManager)
        {
            _instanceManager = instanceManager;
            _productManager = productManager;
            _energyProvider = energyProvider;
            _coroutineStarter = coroutineStarter;
            _inputManager = inputManager;

            // These three managers are fetched from the ServiceLocator at construction time, so
            // they must be registered there before a BuildingFactory is created.
            _foodManager = ServiceLocator.Instance.GetService<IFoodManager>();
            _equipmentManager = ServiceLocator.Instance.GetService<IEquipmentManager>();
            _repairManager = ServiceLocator.Instance.GetService<IRepairManager>();
        }

        protected override void AddModules(GameEntity entity, VOBuildingTemplate template, VOBuilding data, GameObjectDefinition gameObjectDefinition)
        {
            base.AddModules(entity, template, data, gameObjectDefinition);

            // EntityPlacementModule is attached only when the current park is the player's own,
            // and never to research or extension buildings. It gets false here, while
            // DecorationFactory passes true.
            if (_instanceManager.IsOwn && template.building_type != BuildingType.RESEARCH && template.building_type != BuildingType.EXTENSION) // Research buildings most not be removed or repositioned
            {
                entity.AddModule(new EntityPlacementModule(_inputManager, false, _messageBus));
            }
            entity.AddModule(new ConstructionPlacableModule(entity, _instanceManager));

            entity.AddModule(new PinModule(_messageBus, _instanceManager));
            entity.AddModule(new GameEntityWobbleModule(EntityEffectValues.BUILDING_WOBBLE_MAGNITUDE, 0.1f));

            // CREATE COMPONENTS
            BuildingDataProvider dataProvider = new BuildingDataProvider(entity, template, data);
            // Created before the type branches because the upgrade module and both population
            // modules take it as a dependency.
            entity.AddModule(dataProvider);

            if (template.upgrades != null)
            {
                // ModifyData creates an empty Upgrades list whenever the template defines
                // upgrades, so data.Upgrades is non-null here once it has run. The upgrade module
                // fills both working-place arguments of the assignment module below.
                UpgradeModule upgradeModule = new UpgradeModule(template.upgrades, data.Upgrades, dataProvider, _messageBus);
                entity.AddModule(upgradeModule);

                entity.AddModule(new WorkingPlaceAssignmentModule(upgradeModule, upgradeModule, this._instanceManager.Current.PathNetwork, "lumbering", _messageBus, _foodManager));
            }

            // ADD MODULES BY BUILDING TYPE
            if (template.building_type == BuildingType.PRODUCTION)
            {
                // Production, event and repair buildings give the path module the definition's
                // ValidCells; research buildings pass null.
                entity.AddModule(new WorkingPlacePathModule(_instanceManager.Current.PathNetwork, PathNetwork.PathGroups.AssignedDudes, gameObjectDefinition.ValidCells != null ? gameObjectDefinition.ValidCells : null));
                entity.AddModule(new ProductionEntityModule(_executionBatchManager, _messageBus, entity));

                //Add all the production slots
                if (data.production_slots != null)
                {
                    // Each production slot becomes its own ProductionSlotModule with a matching
                    // assignment module, so a building with three slots and upgrades ends up with
                    // four assignment modules.
                    foreach (VOProductionSlot productionSlotData in data.production_slots)
                    {
                        ProductionSlotModule productionSlotModule = new ProductionSlotModule(productionSlotData);
                        entity.AddModule(productionSlotModule);
                        entity.AddModule(new WorkingPlaceAssignmentModule(productionSlotModule, productionSlotModule, this._instanceManager.Current.PathNetwork, "lumbering", _messageBus, _foodManager));
                    }
                }
            }
            else if (template.building_type == BuildingType.RESEARCH)
            {
                WorkingPlacePathModule pathModule = new WorkingPlacePathModule(_instanceManager.Current.PathNetwork, PathNetwork.PathGroups.AssignedDudes, null);
                entity.AddModule(pathModule);

                // ResearchEntityModule is attached only when research slots exist, while the path
                // module above is added regardless.
                if (data.research_slots != null)
                {
                    entity.AddModule(new ResearchEntityModule(_executionBatchManager, _messageBus, entity));

                    foreach (VOResearchSlot slot in data.research_slots)
                    {
                        ResearchSlotModule researchSlotModule = new ResearchSlotModule(slot);
                        entity.AddModule(researchSlotModule);
                        entity.AddModule(new WorkingPlaceAssignmentModule(researchSlotModule, researchSlotModule, this._instanceManager.Current.PathNetwork, "lumbering", _messageBus, _foodManager));
                    }
                }

                // The praying slot is independent of the research slots, so a research building
                // can carry both, each with its own assignment module.
                if (data.PrayingSlot != null)
                {
                    entity.AddModule(new PrayingEntityModule(_executionBatchManager, _messageBus, entity, _productManager));
                    PrayingModule prayingModule = new PrayingModule(data.PrayingSlot);
                    entity.AddModule(prayingModule);
                    entity.AddModule(new WorkingPlaceAssignmentModule(prayingModule, prayingModule, this._instanceManager.Current.PathNetwork, "lumbering", _messageBus, _foodManager));
                }
            }
            else if (template.building_type == BuildingType.GATHERING)
            {
                // Gathering buildings, like production, research, food storage, event and repair
                // buildings, get no PathBlockerModule.
                entity.AddModule(new GatheringPlaceModule(_messageBus));
            }
            else if (template.building_type == BuildingType.EXTENSION)
            {
                ExtensionBuildingDataProvider extensionBuildingDataProvider = new ExtensionBuildingDataProvider(entity, data.extension_id, data, _executionBatchManager, _instanceManager);
                entity.AddModule(extensionBuildingDataProvider);
                entity.AddModule(new UseEnergyModule(_energyProvider, extensionBuildingDataProvider, _messageBus, _coroutineStarter));
                // A charged extension starts in the renderer's "charged" state, so its look
                // matches the saved charge.
                if (data.charged)
                {
                    entity.Renderer.State = "charged";
                }
                entity.AddModule(new PathBlockerModule(_instanceManager.Current.PathNetwork));
            }
            else if (template.building_type == BuildingType.POPULATION)
            {
                LivingPlaceModule livingPlaceModule = new LivingPlaceModule(dataProvider, _instanceManager.Current.PathNetwork, _messageBus);
                entity.AddModule(livingPlaceModule);
                entity.AddModule(new LivingPlaceEntityModule(dataProvider));
                entity.AddModule(new PathBlockerModule(_instanceManager.Current.PathNetwork));
            }
            else if (template.building_type == BuildingType.STORAGE)
            {
                // Storage capacity comes from the template's StorageSpace, not from the saved
                // data.
                entity.AddModule(new StorageModule(_productManager, new VOStorage(template.StorageSpace)));
                entity.AddModule(new PathBlockerModule(_instanceManager.Current.PathNetwork));
            }
            else if(template.building_type == BuildingType.FOODSTORAGE)
            {
                entity.AddModule(new Galsania.Quatatia.Modules.Items.Food.FoodstorageModule());
            }
            else if(template.building_type == BuildingType.EVENTBUILDING) {
                entity.AddModule(new EventBuildingModule(_messageBus, entity));
                entity.AddModule(new WorkingPlacePathModule(_instanceManager.Current.PathNetwork, PathNetwork.PathGroups.AssignedDudes, gameObjectDefinition.ValidCells != null ? gameObjectDefinition.ValidCells : null));
                if (template.UpgradeRewards != null)
                {
                }
            }
            else if (template.building_type == BuildingType.REPAIR)
            {
                entity.AddModule(new WorkingPlacePathModule(_instanceManager.Current.PathNetwork, PathNetwork.PathGroups.AssignedDudes, gameObjectDefinition.ValidCells != null ? gameObjectDefinition.ValidCells : null));
                entity.AddModule(new RepairEntityModule(_executionBatchManager, _messageBus, entity));

                if (data.repair_slots != null)
                {
                    foreach (VORepairSlot repairSlotData in data.repair_slots)
                    {
                        RepairSlotModule repairSlotModule = new RepairSlotModule(repairSlotData);

                        entity.AddModule(repairSlotModule);
                        // After the loop below, the slots are re-sorted by Locked. OrderBy is
                        // stable and false sorts before true, so slots 1 unlocked, 2 locked and 3
                        // unlocked end up in the order 1, 3, 2.
                        if (repairSlotData.EquipmentSlots != null)
                        {
                            foreach (VOEmployeeInventorySlot slot in repairSlotData.EquipmentSlots)
                            {
                                if (slot.Equipment != null)
                                {
                                    // Each stored piece of equipment has its template resolved
                                    // from EquipmentId, and the repair entry for that template's
                                    // product is added to the slot data; inventory slots without
                                    // equipment are skipped.
                                    slot.Equipment.Template = _equipmentManager.GetTemplate(slot.Equipment.EquipmentId);

                                    repairSlotData.AddRepairing(_repairManager.GetRepairing(slot.Equipment.Template.ProductTemplate));
                                }
                            }
                            //Reorder Employeeslots unlocked --> locked
                            repairSlotData.EquipmentSlots = repairSlotData.EquipmentSlots.OrderBy(eS => eS.Locked);
                        }
                        entity.AddModule(new WorkingPlaceAssignmentModule(repairSlotModule, repairSlotModule, this._instanceManager.Current.PathNetwork, "lumbering", _messageBus, _foodManager));
                    }
                }
            }
            else
            {
                // Building types without a branch of their own get only a PathBlockerModule beyond
                // the shared modules.
                entity.AddModule(new PathBlockerModule(_instanceManager.Current.PathNetwork));
            }

            // Runs once for every building, after all type-specific modules are attached.
            SetBlockingCells(entity);
        }

        /// <summary>
        /// Fills in whatever the saved building data lacks from the template. Values that are
        /// already set are left alone, so a loaded building keeps its ids, slots and factors.
        /// </summary>
        protected override void ModifyData(VOBuildingTemplate template, VOBuilding data)
        {
            base.ModifyData(template, data);
            if (string.IsNullOrEmpty(data.building_id))
            {
                data.building_id = template.id;
            }

            if (template.upgrades != null && data.Upgrades == null)
            {
                // An empty list lets AddModules hand data.Upgrades to UpgradeModule without
                // passing null.
                data.Upgrades = new List<VOUpgrade>();
            }

            if (template.building_type == BuildingType.PRODUCTION)
            {
                // Slots are generated only when the data has none; an existing slot list is kept
                // as it is, even one shorter than the template's.
                if (data.production_slots == null || data.production_slots.Count == 0)
                {
                    // If prod level is 0 - set to template max level
                    if (data.MaxProduction == 0)
                    {
                        data.MaxProduction = template.max_production;
                    }

                    List<VOProductionSlot> newSlots = new List<VOProductionSlot>();
                    foreach (VOProductionSlotTemplate slotTemplate in template.production_slots)
                    {
                        // Every new slot gets a fresh MongoId and points back at the building
                        // through data.id. Its MaxProduction is the template's max_production, not
                        // data.MaxProduction, so a saved non-zero building value does not carry
                        // into new slots.
                        newSlots.Add(new VOProductionSlot { BuildingInstanceId = data.id, Id = MongoId.CreateNew(), Locked = slotTemplate.Locked, Price = slotTemplate.Price, Type = slotTemplate.Type, MaxProduction = template.max_production });
                    }
                    data.production_slots = newSlots;
                }
            }
            else if (template.building_type == BuildingType.RESEARCH)
            {
                if (data.research_slots == null || data.research_slots.Count == 0)
                {
                    List<VOResearchSlot> newSlots = new List<VOResearchSlot>();
                    foreach (VOResearchSlotTemplate slotTemplate in template.research_slots)
                    {
                        newSlots.Add(new VOResearchSlot { BuildingInstanceId = data.id, Id = MongoId.CreateNew(), Locked = slotTemplate.Locked, Price = slotTemplate.Price, Type = slotTemplate.Type });
                    }
                    data.research_slots = newSlots;
                }
            }
            else if (template.building_type == BuildingType.POPULATION)
            {
                if (data.FamilyInfo == null)
                {
                    VOFamilyInfo info = new VOFamilyInfo();
                    info.BuildingInstanceId = data.id;
                    info.Employees = new List<MongoId>();
                    info.Couple = new List<MongoId>();
                    data.FamilyInfo = info;
                }

                // Any factor below 1, such as 0 or 0.5, is replaced by the template's
                // bonus_factor; a factor of 1 or more is kept.
                if (data.ExperienceFactor < 1)
                    data.ExperienceFactor = template.bonus_factor;
            }
            else if (template.building_type == BuildingType.REPAIR)
            {
                if (data.repair_slots == null || data.repair_slots.Count == 0)
                {
                    List<VORepairSlot> newSlots = new List<VORepairSlot>();
                    foreach (VORepairSlotTemplate slotTemplate in template.repair_slots)
                    {
                        VORepairSlot slot = new VORepairSlot { BuildingInstanceId = data.id, Id = MongoId.CreateNew(), Locked = slotTemplate.Locked };
                        List<VOEmployeeInventorySlot> inventorySlots = new List<VOEmployeeInventorySlot>();
                        // Inventory slots get ids "1" to MaxEquipmentSlots, and the first
                        // InitialUnlockedEquipmentSlots of them start unlocked. With 4 slots and 2
                        // unlocked, "1" and "2" are open and "3" and "4" are locked. Their
                        // category lists start empty.
                        for (int i = 0; i < slotTemplate.MaxEquipmentSlots; i++)
                        {
                            inventorySlots.Add(new VOEmployeeInventorySlot { Id = (i + 1).ToString(), Locked = (i >= slotTemplate.InitialUnlockedEquipmentSlots), Categories = new List<ProductCategory>() });
                        }
                        slot.EquipmentSlots = inventorySlots;
                        newSlots.Add(slot);
                    }
                    data.repair_slots = newSlots;
                }
            }
            else if (template.building_type == BuildingType.EVENTBUILDING)
            {
                
                if (data.EventBuildingSlot == null)
                {
                    // An event building gets a slot tied to the template's EventId only when its
                    // data has none.
                    var eventBuildingSlot = new EventBuildingSlot();
                    eventBuildingSlot.event_id = template.EventId; 
                    data.EventBuildingSlot = eventBuildingSlot;
                }
            }
        }

    }
}
