/*
 * Fires for one named statistic. On StatisticChangedMessage it fires only when the message's Stat
 * equals the configured name, a case-sensitive string comparison. On every
 * StatisticsReceivedMessage it fires unconditionally.
 */
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Statistics.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class StatisticChangedTrigger : BaseTaskTrigger
    {
        private string _stat;
        public StatisticChangedTrigger(IMessageBus bus, string stat)
        {
            _stat = stat;
            AddSubscription(bus.Subscribe<StatisticChangedMessage>(OnStatChanged));
            AddSubscription(bus.Subscribe<StatisticsReceivedMessage>(OnStatsReceived));
        }

        /// <summary>
        /// Fires regardless of which statistics were received.
        /// </summary>
        private void OnStatsReceived(StatisticsReceivedMessage msg)
        {
			Trigger();
		}

        private void OnStatChanged(StatisticChangedMessage msg)
        {
            if (CheckTrigger(msg.Stat))
            {
                Trigger();
            }
        }

        protected virtual bool CheckTrigger(string stat)
        {
            // Overridable, so subclasses can widen or narrow which stat names fire.
            if (_stat.Equals(stat))
            {
                return true;
            }

            return false;
        }
    }
}
