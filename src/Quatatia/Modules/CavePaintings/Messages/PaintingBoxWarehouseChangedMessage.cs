/*
 * Message with no payload beyond its sender, signalling that the painting box warehouse changed.
 */
using GalsaNia.Core.Messages;

namespace Quatatia.Modules.CavePaintings.Messages
{
    public class PaintingBoxWarehouseChangedMessage : MessageBase
    {
        public PaintingBoxWarehouseChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
