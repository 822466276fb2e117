/*
 * Moves a wild animal into an enclosure by clearing its tame state, placing it at the enclosure's
 * center and rebuilding its entity. The old entity is removed and a new one is created from the
 * same data with InEnclosure set, so the animal factory gives it the enclosure module set. The new
 * entity is then registered with the enclosure container and its hunger is reset.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Animals.Tame
{
    public class AnimalEnterEnclosureCommand : AbstractCommand
    {
        private EnclosureDataProvider _enclosure;
        private AnimalDataProvider _animal;
        public AnimalEnterEnclosureCommand(AnimalDataProvider animal, EnclosureDataProvider enclosure)
        {
            _animal = animal;
            _enclosure = enclosure;
        }

        protected override void ExecuteCommand()
        {
            // These fields must be set before the entity is recreated below, because the factory
            // chooses modules and placement from this data.
            _animal.Data.InEnclosure = true;
            _animal.Data.CompletionTime = null;
            _animal.Data.Tamed = false;
            _animal.Data.CurrentJob = AnimalJob.None;
            // Center of the enclosure footprint: an enclosure at X 4 with a bounds width of 6
            // gives cell_x 4 + 3 = 7.
            _animal.Data.cell_x = (int)_enclosure.Owner.Spatial.X + _enclosure.Owner.Spatial.OccupiedCells.Bounds.Width / 2;
            _animal.Data.cell_y = (int)_enclosure.Owner.Spatial.Y + _enclosure.Owner.Spatial.OccupiedCells.Bounds.Height / 2;

            ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.RemoveEntity(_animal.Owner);
            GameEntity animalEntity = ServiceLocator.Instance.GetService<IFactoryManager>().CreateEntityAndAdd(_animal.Data);

            var animal = animalEntity.GetModule<AnimalDataProvider>();

            var enclosureContainer = _enclosure.Owner.GetModule<EnclosureContainerModule>();
            enclosureContainer.RegisterContainedEntity(animal.Owner);

            animal.Data.Enclosure = enclosureContainer;

            if (animal.Template.FeedInfo != null)
            {
                animal.Data.HungerDecay = animal.Template.FeedInfo.HungerDecay;
            }
            else
            {
                animal.Data.HungerDecay = 0;
            }

            animal.Data.HungerValue = 0;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _animal.Id);
            data.Add("enclosure_instance_id", _enclosure.Id);
            data.Add("cell_x", _animal.Data.cell_x);
            data.Add("cell_y", _animal.Data.cell_y);
        }

        public override string CommandName
        {
            get { return "animalEnterEnclosure"; }
        }
    }
}
