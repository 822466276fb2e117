/*
 * Drives the countdown label over a living-place building while a baby is pending, and offers
 * paying to finish the wait early. Init reads the building's family info and subscribes to
 * context-menu messages. Each timer tick rewrites the countdown and removes the info once the
 * family has no completion time. Opening a context menu on this building hides the info and clears
 * _forceShow. Closing any context menu sets it again and shows the info.
 */
namespace GalsaNia.Quatatia.Modules.Family.Scripts
{
    using GalsaNia.Core.Service;
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Input.ContextMenu;
    using GalsaNia.Quatatia.Modules.Info.Scripts;
    using GalsaNia.Quatatia.Modules.Notifications;
    using GalsaNia.Quatatia.Modules.Notifications.Messages;
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.Payment;
    using GalsaNia.Quatatia.Services;

    public class LivingPlaceIngameInfo : IngameInfoWithTimer
    {
        private VOFamilyInfo _familyInfo;
        private IPaymentManager _paymentManager;

        public LivingPlaceIngameInfo() {}

        public BuildingDataProvider Building { get; private set; }

        public override void Init()
        {
            base.Init();

            var sl = ServiceLocator.Instance;
            _paymentManager = sl.GetService<IPaymentManager>();
            Building = Entity.GetModule<BuildingDataProvider>();
            _familyInfo = Building.Data.FamilyInfo;
            // _forceShow starts true here and is cleared only by OnShowContextMenu.
            _forceShow = true;

            AddSubscribtionForCleanup(_messageBus.Subscribe<ShowContextMenuMessage>(OnShowContextMenu));
            AddSubscribtionForCleanup(_messageBus.Subscribe<HideContextMenuMessage>(OnHideContextMenu));
        }

        /// <summary>
        /// The request is priced with the "buy_baby_growth" buy option and carries the birth
        /// command. ExecuteRequest runs only inside the confirmation popup's callback, not
        /// immediately.
        /// </summary>
        public void OnGrowWonder() {
            var birth = new BirthBabyCommand(_familyInfo, Entity.Spatial.Cell, Entity);
            var req = new GalsaNia.Assets.Quatatia.Modules.Family.Payment.FinishBabyBirthRequest(_paymentManager.GetBuyOption("buy_baby_growth"), _familyInfo, birth);
            req.ShowConfirmationPopup(Loca.Get("popup_accelerate_title"), Loca.Get("popup_accelerate_baby_content"), (notification) => {
                _paymentManager.ExecuteRequest(req);
            });
        }

        protected override void OnTick()
        {
            base.OnTick();

            RefreshTimeLabel();
            RefreshIngameInfo();
        }

        private void RefreshTimeLabel()
        {
            if (TimeLabel != null) {
                // A null completion time means no baby is pending, so the label is blanked instead
                // of formatted.
                if (_familyInfo.BabyCompletionTime != null) {
                    TimeLabel.text = DateUtils.timeSpanString(_familyInfo.BabyCompletionTime.GetRemainingSeconds());
                } else {
                    TimeLabel.text = string.Empty;
                }
            }
        }

        private void RefreshIngameInfo()
        {
            // OnTick calls RefreshTimeLabel before this, so the label is already blank in the tick
            // where the info hides and destroys itself.
            if (_familyInfo.BabyCompletionTime == null) {
                HideAndDestroy();
                return;
            }
        }

        private void OnShowContextMenu(ShowContextMenuMessage msg)
        {
            // Only a menu opened for this building's owner entity hides the info. Menus for other
            // entities are ignored.
            if (msg.Entity == Building.Owner) {
                _forceShow = false;
                Hide();
            }
        }

        private void OnHideContextMenu(HideContextMenuMessage msg)
        {
            _forceShow = true;
            Show();
        }
    }
}
