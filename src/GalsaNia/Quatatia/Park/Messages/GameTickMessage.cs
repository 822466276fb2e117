/*
 * Bus message carrying only its sender, with no data.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class GameTickMessage : MessageBase
    {
        public GameTickMessage(object sender) : base(sender)
        {
        }
    }
}
