/*
 * Bus message with only a sender, sent once a complete park is handled.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class CompleteParkHandledMessage : MessageBase
    {
        public CompleteParkHandledMessage( object sender ) : base(sender)
        {
        }
    }
}
