/*
 * Popup opened for a deco that is clicked while it is still charging. ProcessData sets the title
 * and fills the reward list, marking rewards above the user's evo level as disabled. FixedUpdate
 * keeps the countdown text and the charge bar current from the data. One button closes the chamber
 * window and moves the deco into the park; the other removes the deco through the chamber module.
 */
using Assets.Quatatia.Modules.Container.ui;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;
using UnityEngine.UI;

namespace Quatatia.Modules.Container.ui
{
    public class ChamberDecoNotification : AbstractNotification<ChamberDecoNotificationData>
    {
        public Text TxtTitle;
        public Text TxtNextDrop;

        public ListConfig ListConfig;

        public Transform FillbarFill;

        private ListProvider<VOReward, RewardViewModel> _listContentProvider;
        private IUserManager _userManager;

        protected override void ProcessData(ChamberDecoNotificationData data)
        {
            base.ProcessData(data);
            TxtTitle.text = Loca.Get("construction_plan_"+data.DecoViewData.DecorationTemplate.construction_plan_id+"_name");
            _userManager = _serviceLocator.GetService<IUserManager>();

            // The provider is built once and reused when the popup receives new data.
            if (_listContentProvider == null)
            {
                _listContentProvider = new ListProvider<VOReward, RewardViewModel>(ListConfig)
                    {
                        UpdateDelegate = UpdateReward,
                    };
            }
            _listContentProvider.UpdateData(data.DecoViewData.DecorationTemplate.PossibleRewards);
        }

        private void UpdateReward(RewardViewModel vm, IReward reward)
        {
            vm.Reward = reward;
            // Rewards whose evo level exceeds the user's are still listed but marked disabled.
            if (vm.Reward.GetEvolevel() > _userManager.User.EvoLevel)
            {
                vm.MarkDisabled();
            }
        }

        private void FixedUpdate()
        {
            // Runs every physics step; at zero or fewer seconds the less_than_a_minute text
            // replaces the countdown.
            float seconds = (GetData() as ChamberDecoNotificationData).DecoViewData.NextChargeTime.GetRemainingSeconds();
            TxtNextDrop.text = seconds > 0 ? DateUtils.timeSpanString(seconds, false) : Loca.Get("less_than_a_minute");

            ChamberDecoNotificationData data = GetData() as ChamberDecoNotificationData;
            float left = -FillbarFill.GetComponent<RectTransform>().rect.width;
            // Computes the fraction of the charge still left, where the full charge time grows by
            // 10% of ChargeTime per use, rounded. Example: ChargeTime 3600 and TimesUsed 2 give
            // 3600 + 720 = 4320. With 2160 s left, progress is 0.5 and the fill sits half its
            // width to the left; it reaches zero offset when the deco is ready.
            float progress = data.DecoViewData.NextChargeTime.GetRemainingSeconds() /
                             (data.DecoViewData.DecorationTemplate.ChargeTime
                              + Mathf.Round(data.DecoViewData.DecorationTemplate.ChargeTime / 100 * 10 * data.DecoViewData.TimesUsed));

            FillbarFill.GetComponent<RectTransform>().anchoredPosition = new Vector2(left*progress, 0);
        }

        public void OnMoveToParkClicked()
        {
            ContainerModule container = (GetData() as ChamberDecoNotificationData).Container;
            // The container is read before anything closes. Both the chamber window and this popup
            // close before the move is requested.
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Navigate(this, typeof(DecoStorageChamberWindow), NavigateAction.Close, WindowMode.FullyModal, null, true));
            Close();
            _serviceLocator.GetService<IContainerManager>().MoveDecoToPark((GetData() as ChamberDecoNotificationData).DecoViewData.DecorationTemplate.construction_plan_id,
                container);
        }

        public void OnRemoveClicked()
        {
            // The deco is removed by decoration id through the DecoStorageChamberModule of the
            // container's owner.
            Close();
            DecoStorageChamberModule chamberModule = (GetData() as ChamberDecoNotificationData).Container.Owner.GetModule<DecoStorageChamberModule>();
            chamberModule.RemoveDeco((GetData() as ChamberDecoNotificationData).DecoViewData.DecorationId);
        }
    }
}
