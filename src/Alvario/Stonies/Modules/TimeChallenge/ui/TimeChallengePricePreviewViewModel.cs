/*
 * Displays one reward as an icon and its translated description, both taken from the reward passed
 * to Initialize.
 */
using GalsaNia.Quatatia.Modules.Rewards;
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Stonies.Modules.TimeChallenge.ui
{
    public class TimeChallengePricePreviewViewModel : MonoBehaviour
    {
        public Image ImgIcon;
        public Text TxtDescription;

        public void Initialize(IReward reward)
        {
            ImgIcon.sprite               = reward.IconSprite;
            TxtDescription.text = reward.DescriptionTranslation;
        }
    }
}
