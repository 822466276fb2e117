/*
 * Carries what the timed gift popup needs: localized title and content, priority, the foreign-park
 * flag, and the challenge instance whose rewards it lists and which it notifies on confirmation.
 */
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Modules.Notifications;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class TimedGiftChallengeInfoNotificationData : INotificationData
    {

        public string Title { get; set; }
        public string Content { get; set; }

        public PopupPriority Priority { get; set; }
        public bool ShowInForeignPark { get; set; }
        
        public TimedGiftChallenge TimedGiftChallenge { get; set; }
    }
}
