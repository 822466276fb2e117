/*
 * Holds the data shared by the upgrade-building challenge news, challenge and end popups: display
 * texts, popup priority, the running challenge and its template.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;
using GameCore.UI.TimeChallenge.EasterChallenge;

namespace GameCore.UI.TimeChallenge.EasterChallenge
{
	public class UpgradeBuildingChallengeNotificationData : INotificationData
	{
		public string Title { get; set; }

		public string Content { get; set; }

		public PopupPriority Priority { get; set; }

		public bool ShowInForeignPark { get; set; }

		/// <summary>
		/// The challenge supplies the countdown and state, and the template supplies ids, rewards
		/// and the building.
		/// </summary>
		public Alvario.Stonies.Modules.TimeChallenge.VOTimeChallenge UpgradeBuildingChallenge { get; set; }
		public Alvario.Stonies.Modules.TimeChallenge.VOUpgradeBuildingChallengeTemplate UpgradeBuildingChallengeTemplate { get; set; }

		public List<IReward> Rewards { get; set; }
	}
}
