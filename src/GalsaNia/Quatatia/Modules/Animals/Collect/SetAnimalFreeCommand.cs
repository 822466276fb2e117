/*
 * Releases an animal from its enclosure. It is removed from the enclosure, its enclosure, tame,
 * job and completion state are cleared, it moves to a free path cell, and its entity is rebuilt
 * from the updated data. The transfer data carries the animal and enclosure ids plus the new cell.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Modules.Pins;

namespace GalsaNia.Quatatia.Modules.Animals.Collect
{
    public class SetAnimalFreeCommand : AbstractCommand
    {
        private readonly AnimalDataProvider _animal;
        private readonly EnclosureDataProvider _enclosureDataProvider;

        public SetAnimalFreeCommand(AnimalDataProvider animal)
        {
            this._animal = animal;
            // Captured here because ExecuteCommand sets Data.Enclosure to null, while
            // AddTransferData still needs the enclosure's id.
            this._enclosureDataProvider = this._animal.Data.Enclosure.Owner.GetModule<EnclosureDataProvider>();
        }

        protected override void ExecuteCommand()
        {
            _animal.Data.Enclosure.RemoveContainedEntity(_animal.Owner);
            _animal.Data.InEnclosure = false;
            _animal.Data.Enclosure = null;
            _animal.Data.CompletionTime = null;
            _animal.Data.Tamed = false;
            _animal.Data.CurrentJob = AnimalJob.None;
            var walkCell = _instanceManager.Current.PathNetwork.GetNextFreeCell(_animal.Owner.Spatial.OccupiedCells, Paths.PathNetwork.PathGroups.UnassignedDudes, 100);
            // If no free cell is found, the animal keeps its current position.
            if (walkCell != null)
            {
                _animal.Owner.Spatial.MoveTo(walkCell);
            }
            // Stored after the move, so the recreated entity and the transfer data both use the
            // new cell.
            _animal.Data.cell_x = _animal.Owner.Spatial.CenterCell.X;
            _animal.Data.cell_y = _animal.Owner.Spatial.CenterCell.Y;
            // Removing the entity and recreating it from the same data yields an entity built for
            // the untamed, enclosure-free state.
            ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.RemoveEntity(_animal.Owner);
            ServiceLocator.Instance.GetService<IFactoryManager>().CreateEntityAndAdd(_animal.Data);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _animal.Id);
            data.Add("enclosure_instance_id", _enclosureDataProvider.Id);
            data.Add("cell_x", _animal.Data.cell_x);
            data.Add("cell_y", _animal.Data.cell_y);
        }

        public override string CommandName
        {
            get { return "setAnimalFree"; }
        }
    }
}
