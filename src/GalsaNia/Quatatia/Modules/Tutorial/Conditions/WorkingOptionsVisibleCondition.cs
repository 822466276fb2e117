/*
 * Fulfils on the first WorkingOptionShownMessage, whatever it contains, and reads no parameters.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Employees.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    class WorkingOptionsVisibleCondition : TutorialCondition
    {
        public WorkingOptionsVisibleCondition(int id, IMessageBus bus) : base(id, bus)
        {
        }

        public override void InitParam(IGraphSerializer param)
        {
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<WorkingOptionShownMessage>(OnOptionsShown));
        }

        protected override void Deinit()
        {
        }

        private void OnOptionsShown(WorkingOptionShownMessage msg)
        {
            // The message is not filtered, so any shown option counts toward the default target of
            // one.
            Progress++;
        }
    }
}
