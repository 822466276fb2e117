/*
 * Fills the end-of-challenge popup with localized title and end text built from the template id.
 * It shows the icon of the last granted stage's first reward, or a no-reward text with the icon
 * hidden.
 */
using Alvario.Stonies.Modules.TimeChallenge.ui;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine.UI;
using GalsaNia.Quatatia.Services;
using System.Linq;
using GalsaNia.Quatatia.Helper;

namespace  Alvario.Stonies.Modules.TimeChallenge.ui
{
	public class CollectChallengeEndNotification : AbstractNotification<CollectChallengeNotificationData>
	{
		public Text TxtTitle;
		public Text TxtContent;
		public Text TxtRewardDescription;
		public Image ImgRewardIcon;

		public CollectChallengeEndNotification()
		{

		}

		protected override void ProcessData(CollectChallengeNotificationData data)
		{
			base.ProcessData(data);
			TxtTitle.text= Loca.Get("popup"+"_"+data.Template.Id+"_"+"title");
            TxtContent.text=Loca.Get("popup"+"_"+data.Template.Id+"_"+"end_content");
			// StageRewardGranted counts granted stages, so the last granted stage sits at index
			// StageRewardGranted − 1. For example, a value of 2 reads stage 1. First() throws if
			// that stage has no rewards.
			if (data.ChallengeData.StageRewardGranted>0) {
				TxtRewardDescription.text=Loca.Get("produce_challenge_reached_reward");
				ImgRewardIcon.sprite=data.Template.RewardStages[data.ChallengeData.StageRewardGranted - 1].Rewards.First().IconSprite;
				ImgRewardIcon.gameObject.SetActive(true);
			}
            else
            {
                TxtRewardDescription.text = Loca.Get("produce_challenge_no_reward");
                ImgRewardIcon.gameObject.SetActive(false);
            }
		}
	}
}
