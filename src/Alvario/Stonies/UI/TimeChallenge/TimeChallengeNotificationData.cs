/*
 * Notification payload for a time challenge: the common title, content, priority and foreign-park
 * flag, plus the challenge data, a progress value and epoch counts.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using Alvario.Stonies.Modules.TimeChallenge;

namespace Alvario.Stonies.UI.TimeChallenge
{
	public class TimeChallengeNotificationData : INotificationData
	{
		public string Title { get; set; }
		public string Content { get; set; }
		public PopupPriority Priority { get; set; }
		public bool ShowInForeignPark { get; set; }

		public VOTimeChallenge Data { get; set; }

		public float Progress { get; set; }

		public int EpochsReached { get; set; }

		public int StartEpoch { get; set; }
	}
}
