/*
 * Bus message carrying only its sender, with no data.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class PreSimTickMessage : MessageBase
    {
        public PreSimTickMessage(object sender) : base(sender)
        {
        }
    }
}
