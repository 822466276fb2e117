/*
 * Published by ApplicationInitializer once no registered service is left pending.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Application
{
    public class AllInitializedMessage : MessageBase
    {
        public AllInitializedMessage(object sender) : base(sender)
        {
        }
    }
}
