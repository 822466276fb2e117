/*
 * Bus message carrying only its sender, with no data.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class GameResumedMessage : MessageBase
    {
        public GameResumedMessage( object sender ) : base(sender)
        {
        }
    }
}
