/*
 * Bus message carrying only its sender, with no data.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class GamePausedMessage : MessageBase
    {
        public GamePausedMessage( object sender ) : base(sender)
        {
        }
    }
}
