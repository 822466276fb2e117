/*
 * Marks a tutorial as finished. The work happens in OnCommandAdded, which grants the tutorial
 * reward when one was given and, unless publishFinish is false, publishes TutorialFinishedMessage;
 * ExecuteCommand does nothing. The transfer data names the tutorial under "type", and the command
 * is named "tutorialFinished".
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Commands
{
    public class TutorialFinishedCommand : AbstractCommand
    {
        private ITutorial _tutorial;
        private bool _publishFinish;
        private VOTutorialReward _reward;
        public TutorialFinishedCommand(ITutorial tutorial, VOTutorialReward reward, bool publishFinish = true)
        {
            _tutorial = tutorial;
            _publishFinish = publishFinish;
            _reward = reward;
        }

        protected override void ExecuteCommand()
        {
        }

        protected override void OnCommandAdded()
        {
            base.OnCommandAdded();
            if(_reward != null){
                ServiceLocator.Instance.GetService<IRewardManager>().GrantRewards(_reward.Rewards);
            }
            // Passing false grants the reward without announcing the finish to listeners.
            if(_publishFinish){
                _messageBus.Publish<TutorialFinishedMessage>(new TutorialFinishedMessage(this, _tutorial));
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            // Dictionary.Add throws if a "type" key is already in the data.
            data.Add("type", _tutorial.Name);
        }

        public override string CommandName
        {
            get
            {
                return "tutorialFinished";
            }
        }
    }
}
