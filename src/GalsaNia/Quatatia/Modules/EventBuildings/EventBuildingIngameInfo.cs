/*
 * Drives an in-world info panel for an event building. It reads the building's upgrade stage and
 * event-slot charge time from the entity's BuildingDataProvider, then shows the stage, title,
 * icon, description, a countdown and the reward list for that stage. Init wires the reward list,
 * subscribes to UpgradeChangedMessage and calls Refresh; OnEnable and upgrade messages also lead
 * into Refresh, while OnTick only updates the countdown. Whether the event is running decides
 * between showing the upgrade button and showing the countdown. Pressing the button hides the
 * panel and publishes a Navigate message that opens the upgrade window for the same building.
 */
using System;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using GalsaNia.Quatatia.Modules.Upgrade;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.EventBuildings
{
    public class EventBuildingIngameInfo : IngameInfoWithTimer
    {
        public Text TitleText;
        public Image Icon;
        public ListConfig ListConfig;
        public Text CurrentStageText;
        public Text Description;
        public Button UpgradeButton;
        public GameObject TimeInfo;

        private BuildingDataProvider _dataProvider;
        private VOUpgrade _upgrade;
        private ListProvider<IReward, RewardViewModel> _listContentProvider;
        private VOUpgradeReward _currentUpgradeReward;
        private bool _hasMaxUpgrade;
        private IUserManager _userManager;
        private bool _mayUpgrade;
        private bool _isInitialized;

        protected override bool IgnoreAlwaysShow
        {
            get { return true; }
        }

        public override void Init()
        {
            base.Init();

            _userManager = ServiceLocator.Instance.GetService<IUserManager>();

            // The list provider is created once, so a repeated Init keeps the existing provider
            // and its UpdateDelegate instead of building a second one.
            if (_listContentProvider == null)
            {
                _listContentProvider =
                    new ListProvider<IReward, RewardViewModel>(ListConfig)
                    {
                        UpdateDelegate = UpdateReward
                    };
            }

            // Must be set before Refresh below, which reads its Data and Template throughout.
            _dataProvider = Entity.GetModule<BuildingDataProvider>();
            _doScale = false;
            AddSubscribtionForCleanup(_messageBus.Subscribe<UpgradeChangedMessage>(OnUpgradeChanged));
            // OnEnable can fire before Init has run; this flag makes it skip Refresh until
            // _dataProvider exists.
            _isInitialized = true;

            Refresh();
        }

        public void OnEnable()
        {
            if (_isInitialized)
            {
                Refresh();
            }
        }
        
        protected override void OnTick()
        {
            base.OnTick();
            RefreshTime();
        }

        private void Refresh()
        {
            // The upgrade button appears only while the event runs; TimeInfo and the button always
            // take opposite active states.
            _mayUpgrade = Entity.GetModule<EventBuildingModule>().IsEventRunning;
            // Max is reached when the stage index is at least the template count: with 3
            // templates, stage 3 (shown as stage 4) disables the button, and stage 2 keeps it
            // interactable.
            _hasMaxUpgrade = Entity.GetModule<UpgradeModule>().Templates.Count() <= _dataProvider.Data.UpgradeStage;
            TimeInfo.SetActive(!_mayUpgrade);
            UpgradeButton.interactable = !_hasMaxUpgrade;
            UpgradeButton.gameObject.SetActive(_mayUpgrade);

            RefreshTime();

            // UpgradeStage is zero-based, hence the +1 for display: stored stage 0 reads as stage
            // 1.
            CurrentStageText.text = Loca.Get("upgrade_building_stage") + " " + (_dataProvider.Data.UpgradeStage + 1);
            // Picks the reward entry whose UpgradeStage equals the stored stage; its possible
            // rewards then fill the list, each passed through UpdateReward.
            _currentUpgradeReward =
                _dataProvider.Template.UpgradeRewards.Find(uR => uR.UpgradeStage ==
                                                                 _dataProvider.Data.UpgradeStage);

                _listContentProvider.UpdateData(
                    _currentUpgradeReward.PossibleRewards.Cast<IReward>());
            TitleText.text = Loca.Get("construction_plan_" + _dataProvider.Template.construction_plan_id + "_name");
            // The icon key joins building id and stage, e.g. building 7 at stage 2 loads
            // upgrades/upgrade_7_2.
            Icon.sprite = IconUtils.GetIcon("upgrades/upgrade_" + _dataProvider.Data.building_id + "_" + _dataProvider.Data.UpgradeStage);
            // While the event runs a generic event text is shown; otherwise a per-building,
            // per-stage description key is used.
            if (_mayUpgrade)
            {
                Description.text = Loca.Get("event_upgrade_info");
            }
            else
            {
                Description.text = Loca.Get("upgrade_" + _dataProvider.Data.building_id + "_" +
                                            _dataProvider.Data.UpgradeStage + "_description");
            }
        }

        private void RefreshTime()
        {
            // Without a next charge time, or once it has passed, the label shows the
            // less-than-a-minute text instead of a zero or negative span.
            if (_dataProvider.Data.EventBuildingSlot.next_charge_time != null)
            {
                float remainingSeconds = _dataProvider.Data.EventBuildingSlot.next_charge_time.GetRemainingSeconds();
                TimeLabel.text = remainingSeconds > 0
                    ? DateUtils.timeSpanString(remainingSeconds, false)
                    : Loca.Get("less_than_a_minute");
            }
            else
            {
                TimeLabel.text = Loca.Get("less_than_a_minute");
            }
        }

        private void UpdateReward(RewardViewModel vm, IReward data)
        {
            vm.Reward = data;

            // Rewards needing a higher EvoLevel than the user has stay listed but are marked
            // disabled; an equal level counts as reachable.
            if (vm.Reward.GetEvolevel() > _userManager.User.EvoLevel)
            {
                vm.MarkDisabled();
            }
        }

        public void OnShowUpgradeWindow()
        {
            // The panel hides first; the UpgradeWindowAction carries this building's data provider
            // to the window.
            Hide(false);
            ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish<Navigate>(new Navigate(this,
                typeof(UpgradeWindow),
                NavigateAction.Show, WindowMode.RessourcesUsable,
                new UpgradeWindowAction(_dataProvider,
                    false), true));
        }

        /// <summary>
        /// The message content is not inspected, so every UpgradeChangedMessage re-reads this
        /// panel's building data.
        /// </summary>
        private void OnUpgradeChanged(UpgradeChangedMessage msg)
        {
            Refresh();
        }
    }
}
