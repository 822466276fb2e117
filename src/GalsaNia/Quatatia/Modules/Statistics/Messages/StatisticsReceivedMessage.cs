/*
 * Message that signals statistics were received, carrying only its sender.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;

namespace GalsaNia.Quatatia.Modules.Statistics.Messages
{
    public class StatisticsReceivedMessage : MessageBase
    {
        public StatisticsReceivedMessage(object sender)
            : base(sender)
        {
            
        }   
    }
}
