/*
 * Popup shown when a timed gift challenge starts. It fills title and content from the data and
 * lists the challenge template's start rewards through a list provider, which binds each reward to
 * a view model via UpdateReward. Confirming closes the popup and hands control back to the
 * challenge.
 */
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class TimedGiftChallengeInfoNotification : AbstractNotification<TimedGiftChallengeInfoNotificationData>
    {

        public Text Title;
        public Text Content;
        public ListConfig ListConfig;

        private ListProvider<global::GalsaNia.Quatatia.Modules.Rewards.IReward, global::GalsaNia.Quatatia.Modules.Rewards.Scripts.RewardViewModel> _listProvider;
        protected override void ProcessData(TimedGiftChallengeInfoNotificationData data)
        {
            base.ProcessData(data);
            Title.text = data.Title;
            Content.text = data.Content;
            
            // A new provider is created each time data is processed; UpdateReward is the delegate
            // it uses to bind each reward to a row.
            _listProvider = new ListProvider<global::GalsaNia.Quatatia.Modules.Rewards.IReward, global::GalsaNia.Quatatia.Modules.Rewards.Scripts.RewardViewModel>(ListConfig) { UpdateDelegate = UpdateReward };
            _listProvider.UpdateData(data.TimedGiftChallenge.Template.StartRewards);
        }


        private void UpdateReward(global::GalsaNia.Quatatia.Modules.Rewards.Scripts.RewardViewModel vm, global::GalsaNia.Quatatia.Modules.Rewards.IReward data)
        {
            vm.Reward = data;
        }

        public void OnPopupConfirmed()
        {
          Close();
          // Close runs first, then the challenge marks itself successful and issues its collect
          // command.
          Data.TimedGiftChallenge.OnChallengeEndConfirmed(null);   
        }
    }
}
