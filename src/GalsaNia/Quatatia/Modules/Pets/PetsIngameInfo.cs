/*
 * Shows an in-game info panel for a pet: its localized name, its icon, the time until its next
 * charge, and the rewards it can give. Init looks up the user and reward services, builds the
 * reward list provider, gets the pet's data provider from the entity and then calls Refresh to
 * fill every part of the panel. Init must run first, because Refresh reads the fields it sets. On
 * each tick only the time label is redrawn.
 */
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Services;

using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Pets
{
    public class PetsIngameInfo : IngameInfoWithTimer
    {
        public Image Icon;
        public Text Name;
        public ListConfig ListConfig;

        private ListProvider<Rewards.IReward, RewardViewModel> _listContentProvider;
        private PetsDataProvider _pet;
        private IUserManager _userManager;
        private Rewards.IRewardManager _rewardManager;

        protected override bool IgnoreAlwaysShow { get { return true; } }

        public override void Init()
        {
            base.Init();

            _userManager = ServiceLocator.Instance.GetService<IUserManager>();
            _rewardManager = ServiceLocator.Instance.GetService<Rewards.IRewardManager>();

            // The null check keeps a repeated Init from building a second provider, and
            // UpdateReward is handed to the provider as its per-item update callback.
            if (_listContentProvider == null)
            {
                _listContentProvider = new ListProvider<Rewards.IReward, RewardViewModel>(ListConfig);
                _listContentProvider.UpdateDelegate = UpdateReward;
            }

            _pet = Entity.GetModule<PetsDataProvider>();

            _doScale = false;

            this.Refresh();
        }

        private void UpdateReward(RewardViewModel vm, Rewards.IReward data)
        {
            vm.Reward = data;
            // A reward that needs a higher evolution level than the user has is still listed, but
            // marked disabled.
            if (vm.Reward.GetEvolevel() > _userManager.User.EvoLevel)
            {
                vm.MarkDisabled();
            }
        }

        private void Refresh()
        {
            RefreshTime();
            // A reward stays if it has no multiplier or its multiplier is active, so a reward
            // whose multiplier exists but is inactive is dropped.
            var rewardList = _pet.Template.PossibleRewards
                .Where(r => !_rewardManager.RewardHasMultiplier(r) || _rewardManager.RewardHasActiveMultiplier(r)).Cast<Rewards.IReward>();
                
            _listContentProvider.UpdateData(rewardList);

            Name.text = Loca.Get(_pet.Template.id + "_name");
            Icon.sprite = IconUtils.GetIcon("pets/" + _pet.Template.id);
        }

        protected override void OnTick()
        {
            base.OnTick();
            RefreshTime();
        }

        private void RefreshTime()
        {
            // With no next charge time, or once the remaining seconds reach zero or below, the
            // label is blank instead of showing a zero or negative span.
            if (_pet.Data.next_charge_time != null)
            {
                float remaining = _pet.Data.next_charge_time.GetRemainingSeconds();
                TimeLabel.text = (remaining > 0) ? DateUtils.timeSpanString(remaining, false) : string.Empty;
            }
            else
            {
                TimeLabel.text = string.Empty;
            }
        }
    }
}
