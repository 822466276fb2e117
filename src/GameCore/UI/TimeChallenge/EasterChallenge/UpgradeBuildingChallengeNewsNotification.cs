/*
 * Shows the announcement popup for an upgrade-building challenge, with title and content from the
 * data and a preview image found by the challenge template id.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.UI.TimeChallenge.EasterChallenge
{
	public class UpgradeBuildingChallengeNewsNotification : AbstractNotification<UpgradeBuildingChallengeNotificationData>
	{
		public Text Title;
		public Text Content;
		public Image ImgPreview;

		protected override void ProcessData(UpgradeBuildingChallengeNotificationData data)
		{
			base.ProcessData(data);

			Title.text = data.Title;
			Content.text = data.Content;
			
			// The icon path is TimeChallenge/ followed by the template id and _preview.
			ImgPreview.sprite = IconUtils.GetIcon("TimeChallenge/" + data.UpgradeBuildingChallengeTemplate.Id + "_preview");
		}
	}
}
