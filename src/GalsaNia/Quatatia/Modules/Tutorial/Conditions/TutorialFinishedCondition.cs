/*
 * Fulfils when a named tutorial finishes. This happens either through a later
 * TutorialFinishedMessage or because the tutorial manager already reports that tutorial as
 * finished at activation.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class TutorialFinishedCondition : TutorialCondition
    {
        private string _tutorialId;

        public TutorialFinishedCondition(int id, IMessageBus bus) : base(id, bus)
        {
        }

        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "tutorial")
            {
                _tutorialId = param.GetAttribute("value", string.Empty);
            }
        }

        protected override void Init()
        {
            // The subscription comes first: if the check below fulfils the condition, Deinitialize
            // disposes this token. A subscription added after that point would not be in the list
            // when the tokens were disposed.
            Subscribed(_bus.Subscribe<TutorialFinishedMessage>(OnTutorialFinished));
            
            //check if the tutorial is already finished
            if (ServiceLocator.Instance.GetService<ITutorialManager>().IsTutorialFinished(_tutorialId))
            {
                Progress++;
            }
        }

        protected override void Deinit()
        {
        }

        private void OnTutorialFinished(TutorialFinishedMessage msg)
        {
            // Compares the tutorial's Name exactly with the configured value.
            if (msg.Tutorial.Name == _tutorialId)
            {
                Progress++;
            }
        }
    }
}
