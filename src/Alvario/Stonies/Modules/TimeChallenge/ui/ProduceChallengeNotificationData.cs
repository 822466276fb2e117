/*
 * Data passed to the produce challenge popups. It holds the challenge's runtime state and
 * template, the rewards shown for collection, and the standard notification fields for text,
 * priority and the foreign-park flag.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;

namespace Alvario.Stonies.Modules.TimeChallenge.ui
{
    public class ProduceChallengeNotificationData : INotificationData
    {
        public string Content { get; set; }
        public PopupPriority Priority { get; set; }
        public bool ShowInForeignPark { get; set; }
        public string Title { get; set; }
        
        /// <summary>
        /// Holds the progress per product id and the timing fields that the popups read and update.
        /// </summary>
        public VOProduceChallenge ChallengeData { get; set; }
        public VOProduceChallengeTemplate Template { get; set; }
        
        public List<IReward> RewardsToGrant { get; set; }
    }
}
