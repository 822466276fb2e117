/*
 * Message sent when a statistic changes. It carries the statistic name and its new and old values,
 * and returns the statistics object as Sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Statistics.Messages
{
    public class StatisticChangedMessage : IMessage
    {
        private IStatistics _statistics;

        /// <summary>
        /// The new value comes before the old one in the parameter list.
        /// </summary>
        public StatisticChangedMessage(IStatistics statistics, string stat, float newValue, float oldValue)
        {
            _statistics = statistics;
            Stat = stat;
            NewValue = newValue;
            OldValue = oldValue;
        }

        public float NewValue { get; private set; }

        public float OldValue { get; private set; }

        public string Stat { get; private set; }

        public object Sender { get { return _statistics; } }
    }
}
