/*
 * Keeps named float statistics in a dictionary that is taken from the user data when a
 * UserDataReceivedMessage arrives; that is also when StatisticsReceivedMessage is published.
 * IncrementStat goes through SetStat, which stores the value and publishes a
 * StatisticChangedMessage with the new and old values. _stats is only assigned in OnUserReceived,
 * so stats must not be read or changed before user data has arrived.
 */
namespace GalsaNia.Quatatia.Modules.Statistics
{
    using System.Collections.Generic;
    using GalsaNia.Core.Application;
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Modules.Statistics.Messages;
    using GalsaNia.Quatatia.User.Messages;

    public class Statistics : InitializableService, IStatistics
    {
        public override int PriorityNum
        {
            get
            {
                return 6;
            }
        }

        public Statistics(IMessageBus bus) : base(bus)
        {
            // The subscription is made in the constructor, not in InitializeSelf, so user data is
            // caught whenever it arrives.
            _bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
        }

        protected override void DeInitializeSelf()
        {
            //nothing to deinit
        }

        protected override void InitializeSelf()
        {
            this.IsInitializedSelf = true;
        }

        private Dictionary<string, float> _stats;

        /// <summary>
        /// A missing stat starts from the amount itself. Incrementing absent "x" by 2 stores 2; if
        /// "x" already holds 3, it becomes 5.
        /// </summary>
        public void IncrementStat(string statName, float amount = 1)
        {
            if (_stats.ContainsKey(statName))
            {
                this.SetStat(statName, _stats[statName] + amount);
            }
            else
            {
                this.SetStat(statName, amount);
            }
        }

        public float GetStatValue(string statName)
        {
            if (_stats.ContainsKey(statName))
            {
                return _stats[statName];
            }
            else
            {
                return 0;
            }
        }


        protected void SetStat(string stat, float value)
        {
            // The old value is read before the overwrite so the message can carry both values. A
            // stat that did not exist reports an old value of 0.
            float oldValue = GetStatValue(stat);
            _stats[stat] = value;
            _bus.Publish(new StatisticChangedMessage(this, stat, value, oldValue));
        }

        private void OnUserReceived(UserDataReceivedMessage response)
        {
            // The dictionary is the user data's own instance, so later changes here are also seen
            // through response.UserData.Statistics.
            _stats = response.UserData.Statistics;
			_bus.Publish(new StatisticsReceivedMessage(this));
        }
    }

}
