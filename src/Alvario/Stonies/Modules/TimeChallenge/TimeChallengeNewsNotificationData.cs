/*
 * Notification payload for time-challenge news: the usual title, content, popup priority and
 * foreign-park flag, plus the challenge template the news is about.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class TimeChallengeNewsNotificationData : INotificationData
    {
        public string Content
        {
            get; set;
        }

        public PopupPriority Priority
        {
            get; set;
        }

        public bool ShowInForeignPark
        {
            get; set;
        }

        public string Title
        {
            get; set;
        }

        public VOTimeChallengeTemplate Template { get; set; }
    }
}
