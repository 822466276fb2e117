/*
 * Message asking for the painting with the given id to be shown.
 */
using GalsaNia.Core.Messages;

namespace Quatatia.Modules.CavePaintings.Messages
{
    public class ShowPaintingMessage : MessageBase
    {
        public string PaintingId;

        public ShowPaintingMessage(object sender, string paintingId) : base(sender)
        {
            this.PaintingId = paintingId;
        }
    }
}
