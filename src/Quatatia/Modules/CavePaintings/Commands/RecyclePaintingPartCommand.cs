/*
 * Recycles the part in a painting box. It grants and shows that part template's recycle rewards,
 * then removes the box from the warehouse and publishes a warehouse change. It sends the chamber,
 * part and box ids as transfer data.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.User;
using Quatatia.Modules.CavePaintings.Boxes;
using Quatatia.Modules.CavePaintings.Container;
using Quatatia.Modules.CavePaintings.Messages;
using Quatatia.Modules.CavePaintings.PaintingParts;

namespace Quatatia.Modules.CavePaintings.Commands
{
	public class RecyclePaintingPartCommand : AbstractCommand
	{
		VOPaintingBox _paintingBox;
        VOPaintingsChamber _chamber;

		public RecyclePaintingPartCommand (VOPaintingBox box, VOPaintingsChamber chamber)
		{
			_paintingBox = box;
            _chamber = chamber;
		}

		public override string CommandName {
			get {
				return "recyclePaintingPart";
			}
		}

		protected override void ExecuteCommand ()
		{
            // Looked up by the box's PartId, so the box needs a part assigned first, as
            // CreatePaintingBoxCommand does.
            VOPaintingPartTemplate part = ServiceLocator.Instance.GetService<IPaintingsManager>().GetPartTemplate(_paintingBox.PartId);     
            ServiceLocator.Instance.GetService<IRewardManager>().GrantRewards(part.RecycleRewards);
            ServiceLocator.Instance.GetService<IRewardManager>().ShowRewards(part.RecycleRewards, null, true);
            // Removed by both box id and part id, the same way AddPartToPaintingCommand removes a
            // box.
            ServiceLocator.Instance.GetService<IPaintingsManager>().RemovePaintingBox(_paintingBox.PaintingBoxId, _paintingBox.PartId);
            _messageBus.Publish<PaintingBoxWarehouseChangedMessage>(new PaintingBoxWarehouseChangedMessage(this));
		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{
            data.Add("container_instance_id", _chamber.ContainerInstanceId);
			data.Add ("part_id", _paintingBox.PartId);
            data.Add ("painting_box_id", _paintingBox.PaintingBoxId);
		}
	}
}
