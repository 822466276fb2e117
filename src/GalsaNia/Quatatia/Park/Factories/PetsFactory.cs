/*
 * Specialises the generic factory for pets with the sprite prefix "Pets". Before the entity is
 * built it fills in a missing id, pets_id and start cell, then it attaches a PetsDataProvider.
 * After the build it moves the entity off its cells if they are blocked. Placement uses the
 * IInstanceManager taken from the ServiceLocator.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Pets;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Park.Factories
{
    public class PetsFactory : GenericFactory<VOPetsTemplate, VOPets>
    {
        public PetsFactory(IMessageBus messageBus, IBatchManager batchManager, ISoundManager soundManager) : base(messageBus, "Pets", batchManager, soundManager)
        {
        }

        override protected void AddModules(GameEntity entity, VOPetsTemplate template, VOPets data, GameObjectDefinition gameObjectDefinition)
        {
            base.AddModules(entity, template, data, gameObjectDefinition);

            // Added after the base modules, so the provider is attached to an entity that already
            // has its render states and sound module.
            entity.AddModule(new PetsDataProvider(entity, template, data, _messageBus));

        }

        override protected void ModifyData(VOPetsTemplate template, VOPets data)
        {
            base.ModifyData(template, data);

            // A new Mongo id is generated only when the data has none, so existing pets keep their
            // id.
            if (data.id == null) 
            {
                data.id = MongoId.CreateNew();
            }

            // An empty pets_id falls back to the template id.
            if (string.IsNullOrEmpty(data.pets_id)) 
            {
                data.pets_id = (string)template.id;
            }

            // A cell_y of 0 is taken as no stored position. A random free UnassignedDudes cell on
            // the current park's network is picked, with cell (106, 106) used when none is found.
            if (data.cell_y == 0) 
            {
                IInstanceManager instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();

                Cell exitCell = null;

                exitCell = instanceManager.Current.PathNetwork.GetRandomFreeCell(PathNetwork.PathGroups.UnassignedDudes);

                if (exitCell == null) 
                {
                    exitCell = Cell.GetCell(106, 106, 0);
                }
                
                data.cell_x = exitCell.X;
                data.cell_y = exitCell.Y;

                // This refinement asks the own park's network, not the current one, for the next
                // free cell after the chosen one. If it finds none, the first choice stays.
                PathNetwork network = instanceManager.Own.PathNetwork;
                Cell freeCell = network.GetNextFreeCell(exitCell, PathNetwork.PathGroups.UnassignedDudes);
                if (freeCell != null) 
                {
                    data.cell_x = freeCell.X;
                    data.cell_y = freeCell.Y;
                }
            }
        }

        override protected void ModifyEntity(GameEntity entity, VOPets data)
        {
            base.ModifyEntity(entity, data);

            IInstanceManager instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
            // If any occupied cell is blocked for UnassignedDudes, the entity is moved to the next
            // free cell found with an argument of 100. When none is found it stays where it is.
            if (instanceManager.Current.PathNetwork.IsBlocked(entity.Spatial.OccupiedCells, PathNetwork.PathGroups.UnassignedDudes)) 
            {
                Cell freeCell = instanceManager.Current.PathNetwork.GetNextFreeCell(entity.Spatial.OccupiedCells, PathNetwork.PathGroups.UnassignedDudes, 100);
                if (freeCell != null) 
                {
                    entity.Spatial.MoveTo(freeCell);
                }
            }
        }
    }
}
