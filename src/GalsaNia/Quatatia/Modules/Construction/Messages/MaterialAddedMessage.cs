/*
 * Message saying that material was added to a construction; it carries the sender and the
 * construction's data provider, which stays fixed after creation.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Construction.Park;

namespace GalsaNia.Quatatia.Modules.Construction.Messages
{
    public class MaterialAddedMessage : MessageBase
    {
        public MaterialAddedMessage(object sender, ConstructionDataProvider data) : base(sender)
        {
            Data = data;
        }

        public ConstructionDataProvider Data { get; private set; }
    }
}
