/*
 * Message carrying which part of which painting was added, and the world position where the
 * added-part effect should start.
 */
using GalsaNia.Core.Messages;
using UnityEngine;

namespace Assets.Quatatia.Modules.CavePaintings.Messages
{
    public class ShowPartAddedEffectMessage : MessageBase
    {
        public string PartId { get; set; }
        public string PaintingId { get; set; }
        public Vector3 StartPosition{ get; set; }

        /// <summary>
        /// The painting id comes before the part id here, although the properties list the part id
        /// first.
        /// </summary>
        public ShowPartAddedEffectMessage(object sender, string paintingId, string partId, Vector3 startPosition) : base(sender)
        {
            PartId = partId;
            PaintingId = paintingId;
            StartPosition = startPosition;
        }
    }
}
