/*
 * Draws one deco storage tile in one of three states. It is locked when Data is null, empty when
 * Count is 0, and otherwise shows the deco's icon, its count and either a countdown or a collect
 * button. Setting Data redraws the tile at once. A one-second timer keeps the countdown running
 * and switches the tile to collectable when it reaches zero. Button presses travel by
 * SendMessageUpwards to the window's OnDecoClicked and BuyDecoSlot.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Quatatia.Modules.Container.ui
{
    public class ChamberDecoViewModel : ViewModelBehavior
    {
        public GameObject Content;
        public GameObject Empty;
        public GameObject Locked;
        public Image Icon;
        public Text TxtCount;
        public GameObject TimeInfo;
        public Text TxtTime;
        public Button BtnCollect;
        public Text TxtCollectButton;

        private ChamberDecoViewData _data;
        
        public ChamberDecoViewData Data
        {
            get { return _data; }
            // Every assignment, including those from the list provider's update and reset
            // callbacks, redraws the tile through Refresh.
            set
            {
                _data = value;
                Refresh();
            }
        }

        private void Start()
        {
            
        }

        protected override void Init()
        {
            base.Init();
            StartTimer(1f);
        }

        public void Refresh()
        {
            // Locked and empty tiles stop the timer, so the timer does not run for them.
            if (Data == null)
            {
                Content.SetActive(false);
                Empty.SetActive(false);
                Locked.SetActive(true);
                StopTimer();
                return;
            }
            if (Data.Count == 0)
            {
                Content.SetActive(false);
                Empty.SetActive(true);
                Locked.SetActive(false);
                StopTimer();
                return;
            }
            // Restarting the timer resets the one-second tick for the new data; TxtTime is written
            // only by RefreshTime, on the next tick.
            StopTimer();
            StartTimer(1f);
            IFactoryManager factoryManager = _serviceLocator.GetService<IFactoryManager>();
            
            Icon.sprite = VOConstructionPlan.GetIcon(factoryManager.GetPlanIdForTemplateId(Data.DecorationId), true);
            TxtCount.text = "x" + Data.Count;
            TimeInfo.SetActive(Data.NextChargeTime.GetRemainingSeconds() > 0);

            // A ready deco shows the collect button labelled with CollectableCount followed by "x
            // ", for example "2x " and then the collect text.
            if (Data.NextChargeTime.GetRemainingSeconds() <= 0)
            {
                TxtCollectButton.text = Data.CollectableCount + "x " + Loca.Get("button_collect");
                BtnCollect.gameObject.SetActive(true);
            }
            else
            {
                BtnCollect.gameObject.SetActive(false);
            }
        }

        protected override void OnTimerTick()
        {
            base.OnTimerTick();
            RefreshTime();
        }

        private void RefreshTime()
        {
            if (Data == null || Data.Count == 0)
            {
                return;
            }
            long seconds = Data.NextChargeTime.GetRemainingSeconds();
            TxtTime.text = seconds > 0 ? DateUtils.timeSpanString(seconds, false) : string.Empty;

            // Once the countdown reaches zero, the tile switches to the collect state without a
            // rebuild, using the CollectableCount it already holds.
            if (seconds <= 0)
            {
                TimeInfo.SetActive(false);
                TxtCollectButton.text = Data.CollectableCount + "x " + Loca.Get("button_collect");
                BtnCollect.gameObject.SetActive(true);
            }
        }

        public void OnCollectButtonClicked()
        {
            // SendMessageUpwards from the parent calls OnDecoClicked on components up the
            // hierarchy by name, so renaming the window's method breaks this with no compile
            // error.
            gameObject.transform.parent.SendMessageUpwards("OnDecoClicked", this);
        }

        public void OnUnlockButtonClicked()
        {
            // Reached from the locked tile; BuyDecoSlot on the window computes the price and shows
            // the confirmation.
            gameObject.transform.parent.SendMessageUpwards("BuyDecoSlot");
        }
    }
}
