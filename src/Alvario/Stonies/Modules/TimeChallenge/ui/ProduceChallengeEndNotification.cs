/*
 * End-of-challenge popup for a produce challenge. Its title and end text come from keys built on
 * the template id. The reward line and icon depend on how many reward stages were granted.
 */
using System.Linq;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace Alvario.Stonies.Modules.TimeChallenge.ui
{
    public class ProduceChallengeEndNotification : AbstractNotification<ProduceChallengeNotificationData>
    {
        public Text TxtTitle;
        public Text TxtContent;
        public Text TxtRewardDescription;
        public Image ImgRewardIcon;

        protected override void ProcessData(ProduceChallengeNotificationData data)
        {
            base.ProcessData(data);
            string topText = TxtTitle.text =Loca.Get("popup_"+data.Template.Id + "_title");
            TxtContent.text = Loca.Get("popup_"+data.Template.Id + "_end_content");

            // StageRewardGranted counts reached stages, so the last reached stage sits at index
            // count minus one.
            if (data.ChallengeData.StageRewardGranted > 0)
            {
                TxtRewardDescription.text = Loca.Get("produce_challenge_reached_reward");
                // With 2 stages reached, the icon is the first reward of RewardStages[1].
                ImgRewardIcon.sprite = data.Template.RewardStages[data.ChallengeData.StageRewardGranted - 1].Rewards.First().IconSprite;
                ImgRewardIcon.SetNativeSize();
                ImgRewardIcon.gameObject.SetActive(true);
            }
            else
            {
                // With no stage reached, the icon is hidden and a no-reward text is shown.
                TxtRewardDescription.text = Loca.Get("produce_challenge_no_reward");
                ImgRewardIcon.gameObject.SetActive(false);
            }
        }
    }
}
