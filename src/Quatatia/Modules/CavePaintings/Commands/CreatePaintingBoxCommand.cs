/*
 * Assigns each new painting box a randomly drawn part and stores the box in the warehouse, then
 * reports the first box's id together with all drawn part ids. The draw is weighted by Rarity over
 * every part of every painting in the box template's theme, so a higher Rarity makes a part more
 * likely. AddTransferData reads the PartIds that ExecuteCommand sets, so its ids only make sense
 * after execution.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Mongo;
using Quatatia.Modules.CavePaintings.Boxes;
using Quatatia.Modules.CavePaintings.Container;
using Quatatia.Modules.CavePaintings.Paintings;
using Quatatia.Modules.CavePaintings.PaintingParts;
using UnityEngine;

namespace Quatatia.Modules.CavePaintings.Commands
{
	public class CreatePaintingBoxCommand : AbstractCommand
	{
		private List<VOPaintingBox> _paintingBoxes;

        public CreatePaintingBoxCommand(List<VOPaintingBox> boxes)
		{
			_paintingBoxes = boxes;
		}

		public override string CommandName {
			get {
				return "createPaintingBox";
			}
		}

		protected override void ExecuteCommand ()
		{
            foreach (var paintingBox in _paintingBoxes)
            {
                // When no part can be drawn, GetRandomPart returns null and reading Id throws.
                paintingBox.PartId = GetRandomPart(paintingBox).Id;
                ServiceLocator.Instance.GetService<IPaintingsManager>().AddPaintingBoxToWarehouse(paintingBox);
            }
		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{
            // Only the first box's id is sent, and an empty box list makes First throw.
            data.Add("painting_box_id", _paintingBoxes.First().PaintingBoxId);
            List<string> partIds = new List<string>();
            _paintingBoxes.ForEach(b => partIds.Add(b.PartId));
            data.Add("part_ids", partIds);
		}

        /// <summary>
        /// This method finds a random painting part based on the defined rarity for each part in the json
        /// </summary>
        /// <returns>The random part.</returns>
        private VOPaintingPartTemplate GetRandomPart(VOPaintingBox box)
        {
            List<VOPaintingTemplate> paintings = ServiceLocator.Instance.GetService<IPaintingsManager>().GetPaintingTemplates(box.Template.Theme);
            List<VOPaintingPartTemplate> allParts = new List<VOPaintingPartTemplate>();
            foreach (VOPaintingTemplate p in paintings)
            {
                allParts.AddRange(p.Parts);
            }

            //First calculate total weight

            int totalIncludingDuplicates = 0;
            foreach (VOPaintingPartTemplate part in allParts)
            {
                // A part listed in two paintings contributes its Rarity twice, hence the variable
                // name.
                totalIncludingDuplicates += part.Rarity;
            }
            // Unity's integer Random.Range excludes its maximum, so this picks from 1 to the total
            // inclusive. Example: rarities 5, 3 and 2 give a total of 10. Values 1 to 5 choose the
            // first part, 6 to 8 the second and 9 to 10 the third.
            int randomValue = Random.Range(1, totalIncludingDuplicates + 1);
            int seenSoFar = 0;
            foreach (VOPaintingPartTemplate part in allParts)
            {
                seenSoFar += part.Rarity;
                if (randomValue <= seenSoFar)
                {
                    return part;
                }
            }
            // Reached when the total weight is below 1, for example when the theme has no parts or
            // every Rarity is 0.
            return null;
        }
	}
}
