/*
 * Makes ApplicationInitializer stop its run and de-initialize the services it started.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Application
{
    public class DeInitializeApplicationMessage : MessageBase
    {
        public DeInitializeApplicationMessage(object sender) : base(sender)
        {
        }
    }
}
