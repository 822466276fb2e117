/*
 * Notification payload for a time-challenge upgrade: the common title, content, priority and
 * foreign-park flag, plus the challenge, a building template and the current stage.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.ValueObjects;
using Alvario.Stonies.Modules.TimeChallenge;

namespace Assets.GameCore.UI.TimeChallenge
{
	internal class UpgradeTimeChallengeNotificationData : INotificationData
	{
		public string Title { get; set; }
		public string Content { get; set; }
		public PopupPriority Priority { get; set; }
		public bool ShowInForeignPark { get; set; }

		public VOTimeChallenge Data { get; set; }

		public VOBuildingTemplate BuildingTemplate { get; set; }

		public int CurrentStage { get; set; }
	}
}
