/*
 * Places a part from a painting box into a painting: it marks the part as added and pending
 * activation, then removes the box from the warehouse. It grants and shows the painting's rewards
 * once every template part has been added. It then publishes messages that refresh the warehouse
 * and show the painting, and sends the container, painting and part ids as transfer data.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Rewards;
using Quatatia.Modules.CavePaintings.Container;
using Quatatia.Modules.CavePaintings.Messages;
using Quatatia.Modules.CavePaintings.Paintings;
using System.Collections.Generic;
using System.Linq;

namespace Quatatia.Modules.CavePaintings.Commands
{
	public class AddPartToPaintingCommand : AbstractCommand
	{
		private VOPainting _painting;
		private string _partId;
        private string _paintingBoxId;
		private VOPaintingsChamber _chamber;

		public AddPartToPaintingCommand (VOPainting painting, string paintingBoxId, string partId, VOPaintingsChamber chamber)
		{
			_painting = painting;
            _paintingBoxId = paintingBoxId;
			_partId = partId;
			_chamber = chamber;
		}

		public override string CommandName {
			get {
				return "addPartToPainting";
			}
		}

		protected override void ExecuteCommand ()
		{
			// An unknown part id leaves the painting unchanged, but the box is still removed and
			// the remaining steps still run.
			var part = _painting.PartsData.FirstOrDefault (p => p.PartId.Equals (_partId));
			if (part != null) {
				part.AlreadyAdded = true;
                part.PendingActivation = true;
			}
            ServiceLocator.Instance.GetService<IPaintingsManager>().RemovePaintingBox(_paintingBoxId, _partId);

			VOPaintingTemplate template = ServiceLocator.Instance.GetService<IPaintingsManager>().GetPaintingTemplate (_painting.Id);

			// Example: with 6 template parts, rewards are granted and shown when this call brings
			// the added count to 6.
			if (template.Parts.Count == _painting.PartsData.Count (p => p.AlreadyAdded)) {
				ServiceLocator.Instance.GetService<IRewardManager> ().GrantRewards (template.Rewards);
				ServiceLocator.Instance.GetService<IRewardManager> ().ShowRewards (template.Rewards, null, true);
			}

            _messageBus.Publish<PaintingBoxWarehouseChangedMessage>(new PaintingBoxWarehouseChangedMessage(this));
            _messageBus.Publish<ShowPaintingMessage>(new ShowPaintingMessage(this, template.Id));
		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{			
			data.Add ("container_instance_id", _chamber.ContainerInstanceId);
			data.Add ("painting_id", _painting.Id);
			data.Add ("part_id", _partId);
		}
	}
}
