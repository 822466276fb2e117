/*
 * Payload for collect challenge popups, carrying the saved challenge state, its template and, for
 * the reward popup, the rewards to list.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;

namespace Alvario.Stonies.Modules.TimeChallenge.ui
{
    public class CollectChallengeNotificationData : INotificationData
    {
        public string Content { get; set; }
        public PopupPriority Priority { get; set; }
        public bool ShowInForeignPark { get; set; }
        public string Title { get; set; }
        public VOCollectChallenge ChallengeData { get; set; }
        public VOCollectChallengeTemplate Template { get; set; }
        /// <summary>
        /// Must be set for CollectCollectChallengeNotification, which iterates it.
        /// </summary>
        public List<IReward> RewardsToGrant { get; set; }
    }
}
