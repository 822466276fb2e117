/*
 * Creates a chamber inside a container from a chamber template. ExecuteCommand builds the chamber
 * type that matches the template type and adds it to the container's Chambers. Deco storage
 * chambers get an empty decoration list and the template's initial slot count. Paintings chambers
 * get empty painting and box lists and require a first action. AddTransferData sends the container
 * instance id and the template id, which becomes the chamber id.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using Quatatia.Modules.CavePaintings.Boxes;
using Quatatia.Modules.CavePaintings.Container;
using Quatatia.Modules.CavePaintings.Paintings;
using Quatatia.Modules.Container.highscores;
using Galsania.Quatatia.WebServices.DataTransfer;

namespace Quatatia.Modules.Container.commands
{
	public class CreateContainerChamberCommand : AbstractCommand
    {
		private VOContainer _container;
		private IContainerChamberTemplate _chamberTemplate;

        public override string CommandName
        {
            get { return "createChamber"; }
        }

		public CreateContainerChamberCommand(VOContainer container, IContainerChamberTemplate chamberTemplate)
		{
			_container = container;
			_chamberTemplate = chamberTemplate;
		}

		protected override void ExecuteCommand()
		{
			IContainerChamber chamber;
			// Each chamber copies the template's id and type and takes the container's id as its
			// ContainerInstanceId.
			switch (_chamberTemplate.Type)
			{
            case ContainerChamberType.DecoStorage:
				chamber = new VODecoStorageChamber
				{
					Id = _chamberTemplate.Id,
                    ContainerInstanceId = _container.id,
                    Type = _chamberTemplate.Type,
                    MaxSlots = (_chamberTemplate as VODecoStorageChamberTemplate).InitialFreeSlots,
                    Decorations = new List<VOChamberDeco>()
				};
				break;
			case ContainerChamberType.Highscores:
				chamber = new VOHighscoresChamber
				{
					Id = _chamberTemplate.Id,
					ContainerInstanceId = _container.id,
					Type = _chamberTemplate.Type,
				};
				break;
			case ContainerChamberType.Paintings:
				chamber = new VOPaintingsChamber
				{
					Id = _chamberTemplate.Id,
					ContainerInstanceId = _container.id,
					Type = _chamberTemplate.Type,
					Paintings = new List<VOPainting>(),
					Boxes = new List<VOPaintingBox>(),
					FirstActionRequired = true,
				};
				break;
			// Highscores, paintings and deco storage types get their own classes; any other type
			// gets a plain VOContainerChamber.
			default:
				chamber = new VOContainerChamber
				{
					Id = _chamberTemplate.Id,
					ContainerInstanceId = _container.id,
					Type = _chamberTemplate.Type
				};
				break;
			}

			_container.Chambers.Add(chamber);
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("container_instance_id", _container.id);
			data.Add("chamber_id", _chamberTemplate.Id);
		}
	}
}
