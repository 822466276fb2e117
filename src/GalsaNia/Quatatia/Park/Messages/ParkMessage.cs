/*
 * Bus message carrying one park, set at construction through a privately set property.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class ParkMessage : MessageBase
    {
        public ParkMessage( object sender, IPark park ) : base(sender)
        {
            Park = park;
        }

        public IPark Park { get; private set; }
    }
}
