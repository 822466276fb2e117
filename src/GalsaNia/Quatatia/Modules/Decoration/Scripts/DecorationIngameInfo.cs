/*
 * Drives the in-game info popup for a placed decoration. It shows the name, the icon, the
 * remaining charge time and the rewards the decoration can give, plus buttons to finish the timer
 * for a price, remove the decoration or move it to the cave. Init must run first, because it
 * fetches the user and reward services, builds the reward list provider and resolves the
 * decoration module that the other methods read. Refresh fills the static content and OnTick keeps
 * the timer text current. The remove and move actions both ask for confirmation through a yes/no
 * message before acting.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Decoration.Payment;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.User;
using UnityEngine;
using UnityEngine.UI;
using Quatatia.Modules.Container;

namespace GalsaNia.Quatatia.Modules.Decoration.Scripts
{
    public class DecorationIngameInfo : IngameInfoWithTimer
    {
        public Button FinishButton;
        public Image Icon;
        public Text Name;
        public Button BtnMoveCave;

        public ListConfig ListConfig;

        private ListProvider<IReward, RewardViewModel> _listContentProvider;

        private DecorationDataProvider _deco;

		protected override bool IgnoreAlwaysShow
		{
			get
			{
				 return true;
			}
		}

        private IUserManager _userManager;

        private IRewardManager _rewardManager;

        public override void Init()
        {
            base.Init();

            _userManager = ServiceLocator.Instance.GetService<IUserManager>();
            _rewardManager = ServiceLocator.Instance.GetService<IRewardManager>();

            // Created only on the first Init, so a reused popup keeps one provider bound to
            // ListConfig.
            if (_listContentProvider == null)
            {
                _listContentProvider = new ListProvider<IReward, RewardViewModel>(ListConfig)
                {
                    UpdateDelegate = UpdateReward
                };
            }

            _deco = Entity.GetModule<DecorationDataProvider>();
            _doScale = false;

            Refresh();
        }

        /// <summary>
        /// Called by the list provider for each reward row; a reward whose evolution level is above
        /// the user's current level is still listed but shown disabled.
        /// </summary>
        void UpdateReward(RewardViewModel vm, IReward data)
        {
            vm.Reward = data;

            // check evolevel
            if (vm.Reward.GetEvolevel() > _userManager.User.EvoLevel)
            {
                vm.MarkDisabled();
            }
        }

        void Refresh()
        {
            RefreshTime();

            // Keeps rewards with no multiplier, and keeps multiplier rewards only while their
            // multiplier is active, so rewards with an inactive multiplier are hidden.
            IEnumerable<IReward> rewards = _deco.Template.PossibleRewards.Where(r => {
                return !_rewardManager.RewardHasMultiplier(r) || _rewardManager.RewardHasActiveMultiplier(r);
            }).Cast<IReward>();

            _listContentProvider.UpdateData(rewards);

            // The display name comes from a localization key built from the construction plan id.
            Name.text = Loca.Get("construction_plan_" + _deco.Template.construction_plan_id + "_name");
            Icon.sprite = VOConstructionPlan.GetIcon(_deco.Template.construction_plan_id, true);
            FinishButton.gameObject.SetActive(_deco.Template.MayAccelerate);

            // The cave button is clickable only while the container_cave container is usable.
            BtnMoveCave.interactable = ServiceLocator.Instance.GetService<IContainerManager>().ContainerUsable("container_cave");
        }

        public void FinishReward()
        {
            IPaymentManager paymentManager = ServiceLocator.Instance.GetService<IPaymentManager>();

            // The price is the buy option's base price scaled by the whole hours left on the
            // timer.
            FinishDecoRewardRequest request = new FinishDecoRewardRequest(_deco.Data.GetAcceleratePrice(paymentManager.GetBuyOption(FinishDecoRewardRequest.BUY_OPTION)), _deco);

            // Nothing is charged until the confirmation callback executes the request through the
            // payment manager.
            request.ShowConfirmationPopup(
                Loca.Get("popup_accelerate_title"),
                Loca.Get("finish_deco_reward_popup_content"),
                (INotification _) =>
                {
                    paymentManager.ExecuteRequest(request);
                },
                "berateradon");

        }

        public void RemoveDeco()
        {
            string content = Loca.Get("remove_decoration_popup_content");
            string title = Loca.Get("remove_decoration_popup_title");

            _messageBus.Publish(
                new ShowTextMessageYesNo(
                    this, content, title, onYesDelegate: OnRemoveConfirmed));
        }

        /// <summary>
        /// Runs only on the yes answer; the removal itself is left to the decoration module.
        /// </summary>
        void OnRemoveConfirmed(INotification not)
        {
            _deco.CommitEntityRemoval();
        }

        /// <summary>
        /// Refreshes the timer text and the finish button on each tick of the base timer.
        /// </summary>
        protected override void OnTick()
        {
            base.OnTick();
            RefreshTime();
        }

        void RefreshTime()
        {
            // With no charge time, the finish button is hidden and the label reads less than a
            // minute. With a time, the button shows only while time remains and acceleration is
            // allowed. For example, 90 seconds remaining gives the formatted span, while 0 or less
            // falls back to the less-than-a-minute text.
            if (_deco.Data.next_charge_time != null)
            {
                float remainingTime = _deco.Data.next_charge_time.GetRemainingSeconds();
                FinishButton.gameObject.SetActiveWithCheck(remainingTime > 0 && _deco.Template.MayAccelerate);
                TimeLabel.text = remainingTime > 0 ? DateUtils.timeSpanString(remainingTime, false) : Loca.Get("less_than_a_minute");
            }
            else
            {
                FinishButton.gameObject.SetActiveWithCheck(false);
                TimeLabel.text = Loca.Get("less_than_a_minute");
            }
        }

        public void MoveDecoToCave()
        {
            string content = Services.Loca.Get("move_decoration_cave_popup_content");
            string title = Services.Loca.Get("move_decoration_cave_popup_title");

            ServiceLocator.Instance.GetService<IMessageBus>().Publish(
                new ShowTextMessageYesNo(
                    this, content, title, onYesDelegate: OnMoveCaveConfirmed));
        }

        void OnMoveCaveConfirmed(INotification not)
        {
            // The container manager performs the move; this popup only gathers the confirmation.
            ServiceLocator.Instance.GetService<IContainerManager>().MoveDecoToCave(_deco);
        }
    }
}
