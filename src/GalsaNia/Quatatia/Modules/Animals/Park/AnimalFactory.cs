/*
 * Builds animal game entities from a template and saved animal data, on top of the generic factory
 * set up with "animal". AddModules first attaches an AnimalDataProvider that every later module is
 * built around. It then picks job modules by where the animal lives: a wild animal gets hunt, loot
 * and tame modules for whichever template infos are set, and an enclosed animal gets a collect
 * module and is linked to the enclosure that lists its id. ModifyEntity then moves the placed
 * entity, taking a wild animal off blocked cells and an enclosed one to a random nearby cell.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Animals.Hunt;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Animals.Tame;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Food;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Effects;
using System.Linq;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Modules.Animals.Collect;
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Modules.Animals.Park
{
    public class AnimalFactory : GenericFactory<VOAnimalTemplate, VOAnimal>
    {
        /// <summary>
        /// Read through Current each time a module is built, so each entity binds to the path
        /// network and entity manager of the instance that is active when it is created.
        /// </summary>
        private IInstanceManager _instanceManager;
        private IFoodManager _foodManager;
        private IPaymentManager _paymentManager;
        private IProductManager _productManager;


        public AnimalFactory(
            IInstanceManager instanceManager, 
            IMessageBus messageBus, 
            IBatchManager executionBatchManager, 
            ISoundManager soundManager) 
            : base(messageBus, "animal", executionBatchManager, soundManager)
        {
            _instanceManager = instanceManager;
            // These three managers are fetched once from the service locator when the factory is
            // constructed and are shared by every entity it builds afterwards.
            _foodManager = ServiceLocator.Instance.GetService<IFoodManager>();
            _paymentManager = ServiceLocator.Instance.GetService<IPaymentManager>();
            _productManager = ServiceLocator.Instance.GetService<IProductManager>();
        }


        protected override void AddModules(GameEntity entity, VOAnimalTemplate animal, VOAnimal data, GalsaNia.Quatatia.Park.GameObjectDefinition gameObjectDefinition)
        {
            base.AddModules(entity, animal, data, gameObjectDefinition);

            // Created and added before any other animal module because the hunting, loot, tame,
            // collect and info modules all take it as their data source.
            var animalModule = new AnimalDataProvider(entity, animal, data);
            entity.AddModule(animalModule);

            // InEnclosure decides the whole module set: a wild animal never gets a collect module
            // and an enclosed one never gets hunt, loot or tame modules, even if the template
            // defines them.
            if (!data.InEnclosure)
            {
                // In the wild
                if (animal.HuntInfo != null)
                {
                    var huntingTarget = new HuntingTarget(animalModule);
                    entity.AddModule(huntingTarget);
                    // Every job gets its own WorkingPlaceAssignmentModule, so a wild animal with
                    // hunt, loot and tame info carries three of them; callers such as
                    // TameFinishedCommand find the right one by comparing its WorkingPlace.
                    entity.AddModule(
                        new WorkingPlaceAssignmentModule(
                        huntingTarget, 
                        huntingTarget,
                        _instanceManager.Current.PathNetwork,
                        "default",
                        _messageBus,
                        _foodManager));
                }

                if (animal.LootInfo != null)
                {
                    var lootModule = new LootProvider(animalModule, _messageBus, _productManager);
                    entity.AddModule(lootModule);
                    entity.AddModule(
                        new WorkingPlaceAssignmentModule(
                        lootModule,
                        lootModule,
                        _instanceManager.Current.PathNetwork,
                        "groundCutting_idles",
                        _messageBus,
                        _foodManager));
                    entity.AddModule(new LootIngameInfoModule(animalModule, lootModule, _messageBus, _paymentManager));
                }

                if (animal.TameInfo != null)
                {
                    var tameModule = new TameModule(animalModule, _messageBus);
                    entity.AddModule(tameModule);
                    entity.AddModule(
                        new WorkingPlaceAssignmentModule(
                        tameModule,
                        tameModule,
                        _instanceManager.Current.PathNetwork,
                        "animals_Feeding",
                        _messageBus,
                        _foodManager));
                    // Shown as an accelerate panel that reads this tame module's CompletionTime
                    // and prices acceleration from the template's TameInfo.
                    entity.AddModule(new TameIngameInfoModule(animalModule, tameModule, _messageBus, _paymentManager));
                }
            }
            else
            {
                // In enclosure
                if (animal.CollectInfo != null)
                {
                    var collectModule = new AnimalCollectModule(animalModule, _messageBus, _productManager);
                    entity.AddModule(collectModule);
                    entity.AddModule(
                        new WorkingPlaceAssignmentModule(
                        collectModule,
                        collectModule,
                        _instanceManager.Current.PathNetwork,
                        "animals_Shaving",
                        _messageBus,
                        _foodManager));

                    entity.AddModule(new CollectIngameInfoModule(animalModule, collectModule, _messageBus, _paymentManager));
                    // The enclosure is found by scanning the Current instance's enclosures for one
                    // whose stored animal list holds this animal's id, not by a reference kept on
                    // the animal.
                    var enclosures = _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.ENCLOSURES).ToList();
                    // Find returns the first enclosure whose animal list matches, or null when no
                    // enclosure lists this id.
                    GameEntity enclosure = enclosures.Find(
                        (e) => 
                        {
                            var enc = e.GetModule<EnclosureDataProvider>();
                            var animalInEnc = enc.Data.Animals.Find((a) =>
                            {
                                return a.id == (string)data.id;
                            });

                            if (animalInEnc == null)
                            {
                                return false;
                            }

							return true;
                        });

                    // With no matching enclosure the animal is registered nowhere, and
                    // Data.Enclosure keeps whatever value it already had.
                    if (enclosure != null)
                    {
                        enclosure.GetModule<EnclosureContainerModule>().RegisterContainedEntity(entity);
                        animalModule.Data.Enclosure = enclosure.GetModule<EnclosureContainerModule>();
                    }
                }
            }


            // Added on both branches, so every animal gets pinning and the wobble effect.
            entity.AddModule(new PinModule(_messageBus, _instanceManager));
            entity.AddModule(new GameEntityWobbleModule(EntityEffectValues.ANIMAL_WOBBLE_MAGNITUDE, 0.1f));
        }

        protected override void ModifyEntity(GameEntity entity, VOAnimal data)
        {
            base.ModifyEntity(entity, data);
            // Only wild animals are checked against the UnassignedDudes path group; an enclosed
            // animal skips straight to the random move below.
            if (!data.InEnclosure &&
                _instanceManager.Current.PathNetwork.IsBlocked(entity.Spatial.OccupiedCells, PathNetwork.PathGroups.UnassignedDudes))
            {
                // Unassigned pathway could be blocked, move to free cell when dude is not in enclosure
                Cell freeCell = _instanceManager.Current.PathNetwork.GetNextFreeCell(entity.Spatial.OccupiedCells, PathNetwork.PathGroups.UnassignedDudes, 100);
                // When no free cell is found, the animal stays on its blocked cells.
                if (freeCell != null)
                {
                    entity.Spatial.MoveTo(freeCell);
                }
            }
            else if (data.InEnclosure)
            {
                // If animal is in enclosure move it anyways in a small radius
                var cell = entity.Spatial.Cell;
                // Unity's integer Random.Range excludes its upper bound, so each axis shifts by -2
                // to 2; an animal at cell (10, 10) lands somewhere from (8, 8) to (12, 12).
                entity.Spatial.MoveTo(GalsaNia.Core.Game.Cell.GetCell(cell.X + UnityEngine.Random.Range(-2, 3), cell.Y + UnityEngine.Random.Range(-2, 3), 0));
            }
        }
    }
}
