/*
 * Builds employee entities. The base CharacterFactory creates each entity, and AddModules then
 * attaches the employee modules: data, skills, inventory, experience, lifespan, relations, colors
 * and clothing. Managers come from the service locator at construction, except the employee
 * manager, which is injected. MoveWorker places an unassigned worker, preferring a building with a
 * free gathering place and otherwise a start cell. A spawn counter shared across calls lets only
 * the first worker use the focus cell, and DeInitialize resets that counter.
 */
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Behaviours;
using GalsaNia.Quatatia.Modules.Attachment;
using GalsaNia.Quatatia.Modules.Dyeing;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Effects;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Employees.Living;
using GalsaNia.Quatatia.Modules.Employees.Lifespan;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Experience;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Clothing;
using GalsaNia.Quatatia.Modules.Items.Food;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Resource;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Jobs
{
    public class WorkerFactory : CharacterFactory<IEmployee>
    {
        private IEquipmentManager  _equipmentManager; 
        private IFoodManager _foodManager;
        private IEmployeeManager _employeeManager;
        private IExperienceLevelProvider _experienceLevelProvider;
        private IGameObjectPool _gameObjectPool;

        /// <summary>
        /// Counts MoveWorker calls, whether or not the worker was moved. A value of 0 means the
        /// next worker may take the focus cell.
        /// </summary>
        private int _employeesSpawned;

        public WorkerFactory(IInstanceManager instanceManager, IMessageBus messageBus, IEmployeeManager employeeManager)
            : base(instanceManager, messageBus)
        {
            _equipmentManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IEquipmentManager >();
            _foodManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IFoodManager>();
            _gameObjectPool = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IGameObjectPool>();
            _experienceLevelProvider = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IExperienceLevelProvider>();
            _employeeManager = employeeManager;
        }

        public override void DeInitialize()
        {
            base.DeInitialize();
            // Reset so that the first worker after a new start can again use the focus cell.
            _employeesSpawned = 0;
        }

        override protected void AddModules(GameEntity entity, IEmployee data)
        {
            base.AddModules(entity, data);

            // Created before the other modules because several of them receive it.
            EmployeeDataProvider dataProvider = new EmployeeDataProvider(entity, _messageBus, data, _equipmentManager);
            entity.AddModule(dataProvider);
            entity.AddModule(new SkillModule(dataProvider, _messageBus));

            if (data.Inventory != null)
            {
                // Added only when inventory data exists, and CheckInventory runs only after the
                // module is attached to the entity.
                EmployeeInventoryModule employeeInventoryModule = new EmployeeInventoryModule(data.Inventory, _equipmentManager, _messageBus);
                entity.AddModule(employeeInventoryModule);
                employeeInventoryModule.CheckInventory();
            }

            if (data.workingPlaceType != WorkingPlaceType.NONE)
            {
                // Searches the WorkingPlaceAssignmentModules of every GameObject-layer entity for
                // the one matching the employee's stored type and id. If none matches, null is
                // passed as the start assignment.
                WorkingPlaceAssignmentModule startAssignment = _instanceManager.Current.EntityManager
                                                               .GetEntitiesOfRendererLayer("GameObject")
                                                               .SelectMany(each => each.GetModules<WorkingPlaceAssignmentModule>())
                                                               .FirstOrDefault(wp => wp.WorkingPlaceType == data.workingPlaceType && wp.WorkingPlaceId == data.WorkingPlaceId);
                dataProvider.SetStartAssignment(startAssignment);
            }

            entity.AddModule(new PinModule(_messageBus, _instanceManager));
            entity.AddModule(new ExperienceModule(data.Experience, _messageBus, _experienceLevelProvider));
            entity.AddModule(new AttachmentModule(_gameObjectPool));
            entity.AddModule(new AnimationModule());
            entity.AddModule(new LifeSpanModule(data, _messageBus));

            entity.AddModule(new EmployeeDeathModule(dataProvider, _messageBus, _employeeManager));
            entity.AddModule(new EmployeeLivingPlaceModule(dataProvider, _messageBus, _instanceManager.Current.EntityManager));
			entity.AddModule(new EmployeePartnerModule(dataProvider, _employeeManager, _messageBus));
			entity.AddModule(new EmployeeFriendBuffModule (_messageBus));

            ColorSchemeModule colorSchemeModule = new ColorSchemeModule();
            // Each color uses the first three entries of its array as red, green and blue, so
            // every array needs at least three entries.
            colorSchemeModule.HairColor = new Color(data.Colors.HairRGB[0], data.Colors.HairRGB[1], data.Colors.HairRGB[2]);
            colorSchemeModule.SkinColor = new Color(data.Colors.SkinRGB[0], data.Colors.SkinRGB[1], data.Colors.SkinRGB[2]);
            colorSchemeModule.ClothColor = new Color(data.Colors.ClothRGB[0], data.Colors.ClothRGB[1], data.Colors.ClothRGB[2]);
            colorSchemeModule.ShoeColor = new Color(data.Colors.ShoeRGB[0], data.Colors.ShoeRGB[1], data.Colors.ShoeRGB[2]);
            // The accessory color is always white, whatever the data says.
            colorSchemeModule.AccessoryColor = Color.white;
            entity.AddModule(colorSchemeModule);

            entity.AddModule(new DyeingModule());

            entity.AddModule(new ClothingModule());

            entity.AddModule(new EmployeeEffectModule());

            // Every worker starts with a rotation of 180.
            entity.Spatial.Rotation = 180f;
        }

        public void MoveWorker(EmployeeDataProvider dataProvider)
        {
            // Assigned workers are not moved, but they still count toward _employeesSpawned.
            if (!dataProvider.IsAssigned)
            {
                bool gatheringPlaceFound = false;
                
                // Takes the first building in entity order whose gathering place has room. After
                // the move, the agent is advanced by zero time and the gathering place is recorded
                // on the data provider.
                foreach (GameEntity gameEntity in _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS))
                {
                    GatheringPlaceModule gatheringPlace = gameEntity.GetModule<GatheringPlaceModule>();
                    
                    if (gatheringPlace != null)
                    {
                        if (gatheringPlace.HasPlace())
                        {
                            dataProvider.Owner.Spatial.MoveTo(gameEntity.Spatial.Cell);
                            gatheringPlaceFound = true;
                            dataProvider.Owner.GetModule<AgentModule>().Advance(0.0f);
                            dataProvider.CurrentGatheringPlace = gatheringPlace;
                            break;
                        }
                    }
                }

                if (!gatheringPlaceFound)
                {
                    Cell newStartCell;
                    FocusAndSpawnComponent spawnAndFocus = _instanceManager.FocusAndSpawnComponent;

                    // Only the first call since construction or DeInitialize may use the focus
                    // cell, and only if that cell is not blocked for all path groups. Without a
                    // FocusAndSpawnComponent, the cells (106, 106, 0) and (96, 115, 0) and a size
                    // of 3 are used instead.
                    if(_employeesSpawned == 0 && !_instanceManager.Current.PathNetwork.IsCellBlocked(spawnAndFocus != null ? spawnAndFocus.FocusCell : Cell.GetCell(106, 106, 0), PathNetwork.PathGroups.All))
                        newStartCell = spawnAndFocus != null ? spawnAndFocus.FocusCell : Cell.GetCell(106, 106, 0);
                      else
                        newStartCell = _instanceManager.Current.PathNetwork.GetRandomFreeCell(
                            PathNetwork.PathGroups.UnassignedDudes,
                            spawnAndFocus != null ? spawnAndFocus.SpawnCell : Cell.GetCell(96, 115, 0),
                            spawnAndFocus != null ? spawnAndFocus.SpawnSize : 3);

                    // If the spawn area has no free cell, a second search runs with no center and
                    // a size of 0.
                    if (newStartCell == null)
                        newStartCell = _instanceManager.Current.PathNetwork.GetRandomFreeCell(PathNetwork.PathGroups.UnassignedDudes, null, 0);

                    dataProvider.Owner.Spatial.MoveTo(newStartCell);
                }
            }
            // Incremented on every call, including assigned workers and workers sent to a
            // gathering place. A first call that places its worker at a gathering place therefore
            // still uses up the focus-cell chance.
            _employeesSpawned++;

        }

        override protected AgentModule CreateAgentModule(string id, PathNetwork pathNetwork)
        {
            // All three behaviours share the given path network.
            return new AgentModule(
                new WorkingBehaviour(pathNetwork),
                new EmployeeBehaviour(pathNetwork, _messageBus),
                new GatheringBehaviour(pathNetwork)
            );
        }
    }
}
