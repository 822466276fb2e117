/*
 * Task trigger that fires when a construction with a given id finishes. The constructor subscribes
 * to ConstructionFinishedMessage and registers the subscription through AddSubscription, and
 * OnConstructionFinished calls Trigger for each message whose Id matches.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Construction.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;

namespace GalsaNia.Quatatia.Modules.Construction.Tasks
{
    public class FinishConstructionTrigger : BaseTaskTrigger
    {
        private string _constructionId;

        public FinishConstructionTrigger(IMessageBus bus, string constructionId)
        {
            _constructionId = constructionId;
            AddSubscription(bus.Subscribe<ConstructionFinishedMessage>(OnConstructionFinished));
        }

        private void OnConstructionFinished(ConstructionFinishedMessage msg)
        {
            // Messages for other constructions are ignored.
            if (msg.Id == _constructionId)
            {
                Trigger();
            }
        }
    }
}
