/*
 * Shows one produce-challenge stage: the first required product's icon and amount, a not-reached
 * overlay and buy button while the stage is unreached, and the stage rewards in a list whose rows
 * UpdateReward binds.
 */
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Stonies.Modules.TimeChallenge.ui
{
    public class ProduceChallengeRewardViewModel : MonoBehaviour, IViewModel
    {
        public VOTimeChallengeStageReward StageReward { get; private set; }

        public Image ImgRequirementIcon;
        public Text TxtRequiredAmount;
        public Image ImgStageNotReached;
        public Button BtnBuyStage;
        public ListConfig RewardListConfig;

        private ListProvider<IReward, RewardViewModel> _rewardListProvider;

        public void Initialize(VOTimeChallengeStageReward stageReward, bool alreadyReached, bool showBuyButton = false)
        {
            StageReward = stageReward;
            // Requirements must not be empty, since First throws on an empty list; the icon path
            // is built from the product id.
            ImgRequirementIcon.sprite =
                IconUtils.GetIcon("products/icon_" + stageReward.Requirements.First().ProductId);
            TxtRequiredAmount.text = stageReward.Requirements.First().Count.ToString();
            ImgStageNotReached.gameObject.SetActive(!alreadyReached);
            BtnBuyStage.gameObject.SetActive(!alreadyReached);

            // A new provider is built on every Initialize call.
            _rewardListProvider = new ListProvider<IReward, RewardViewModel>(RewardListConfig)
            {
                UpdateDelegate = UpdateReward
            };

            _rewardListProvider.UpdateData(stageReward.Rewards);
        }

        private void UpdateReward(RewardViewModel vm, IReward reward)
        {
            vm.Reward = reward;
            // Reward rows are shown without their background and info button.
            vm.SetBackgroundActive(false);
            vm.ToggleInfoI(false);
        }
    }
}
