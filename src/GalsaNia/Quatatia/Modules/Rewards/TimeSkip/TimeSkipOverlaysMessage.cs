/*
 * Two bus messages bracket a time-skip input mode: the start one carries the type used to pick an
 * overlay, and the end one carries nothing.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Rewards.TimeSkip
{
    public class TimeSkipInputModeStartedMessage : MessageBase
    {
        public TimeSkipType TimeSkipType;

        public TimeSkipInputModeStartedMessage(object sender, TimeSkipType timeSkipType) : base(sender)
        {
            TimeSkipType = timeSkipType;
        }
    }

    public class TimeSkipInputModeEndedMessage : MessageBase
    {
        public TimeSkipInputModeEndedMessage(object sender) : base(sender)
        {
        }
    }
}
