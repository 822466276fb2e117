/*
 * Displays one reward as an icon with an amount label, optional tooltip and info icon; assigning
 * Reward redraws everything, and a null reward hides the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Rewards.Scripts
{
    public class RewardViewModel : MonoBehaviour
    {
        public Image Icon;

        public Text AmountLabel;

        public RewardTooltipTrigger ToolTip;

        public Image ImgInfo;
        public Image Background;

        private IReward _reward;

        public IReward Reward
        {
            get { return _reward; }
            set
            {
                _reward = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            // Resets the tint first so dimming from MarkDisabled on an earlier reward does not
            // carry over.
            Icon.color = Color.white;
            if (Reward == null)
            {
                gameObject.SetActiveWithCheck(false);
                return;
            }
            gameObject.SetActiveWithCheck(true);
            Icon.sprite = Reward.IconSprite;
            // Without a sprite the label shows the "object_id" param instead, or nothing when it
            // is absent.
            if (Icon.sprite == null)
            {
                string objectId;
                Reward.Params.TryGetValue("object_id", out objectId);
                AmountLabel.text = objectId;
            }
            else
            {
                // An amount of "5" shows "x5"; no amount leaves the label empty.
                AmountLabel.text = (Reward.Params.ContainsKey("amount") ? "x" + Reward.Params["amount"] : string.Empty);
            }
            if (ToolTip != null)
            {
                ToolTip.Reward = Reward;
                // Tooltips are enabled for Product, Decoration, Bundle, Pets and PaintingBox; the
                // info icon below uses the same list without PaintingBox.
                ToolTip.enabled = _reward.Type == RewardType.Product || _reward.Type == RewardType.Decoration || _reward.Type == RewardType.Bundle || _reward.Type == RewardType.Pets || _reward.Type == RewardType.PaintingBox;
            }

            if (ImgInfo != null)
            {
                ImgInfo.gameObject.SetActive(_reward.Type == RewardType.Product || _reward.Type == RewardType.Decoration || _reward.Type == RewardType.Bundle || _reward.Type == RewardType.Pets );
            }
        }

        public void MarkDisabled()
        {
            // Scales the current color, so a second call darkens it further (0.6 becomes 0.36)
            // while alpha stays 0.5.
            Icon.color = new Color(Icon.color.r * 0.6f, Icon.color.g * 0.6f, Icon.color.b * 0.6f, 0.5f);
        }

        public void SetBackgroundActive(bool active)
        {
            // Only alpha changes; the background's RGB is kept.
            Color newColor = Background.color;
            if (active)
            {
                newColor.a = 1.0f;
            }
            else
            {
                newColor.a = 0.0f;
            }

            Background.color = newColor;
        }

        public void ShowAmount(bool active)
        {
            if (AmountLabel != null)
                AmountLabel.gameObject.SetActive(active);
        }

        public void ToggleInfoI(bool active)
        {
            if (ImgInfo != null)
            {
                ImgInfo.gameObject.SetActive(active);
            }
        }
    }
}
