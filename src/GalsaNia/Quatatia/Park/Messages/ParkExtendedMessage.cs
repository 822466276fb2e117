/*
 * Bus message carrying the park and the MongoId of the extension. Both are set once at
 * construction and are read-only afterwards.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class ParkExtendedMessage : MessageBase
    {
        public ParkExtendedMessage(object sender, IPark park, MongoId extensionId ) : base(sender)
        {
            Park = park;
            ExtensionId = extensionId;
        }

        public IPark Park { get; private set; }
        public MongoId ExtensionId { get; private set; }
    }
}
