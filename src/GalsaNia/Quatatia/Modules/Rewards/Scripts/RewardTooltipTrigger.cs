/*
 * Shows a reward's description and icon as a tooltip that stays open when the pointer leaves;
 * Reward must be set before the tooltip is built.
 */
using GalsaNia.Quatatia.Modules.ToolTips;

namespace GalsaNia.Quatatia.Modules.Rewards.Scripts
{
    public class RewardTooltipTrigger : BaseToolTipTrigger
    {
        public IReward Reward { get; set; }

        public RewardTooltipTrigger()
        {
            HideOnMouseExit = false;
        }

        protected override IToolTipConfig CreateToolTipConfig()
        {
            return new ToolTipConfig(Reward.DescriptionTranslation, this, Reward.IconSprite);
        }
    }
}
