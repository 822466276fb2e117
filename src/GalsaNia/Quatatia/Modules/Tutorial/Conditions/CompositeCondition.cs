/*
 * Combines child conditions into one. Init attaches handlers to each child and activates it, and
 * Deinit detaches them. Whenever a child reports fulfillment, the composite checks the whole set
 * and may set its own Fulfilled.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class CompositeCondition : TutorialCondition
    {
        public CompositeCondition(int id, IMessageBus bus, IEnumerable<ICondition> conditions) : base(id, bus, 1)
        {
            Conditions = conditions;
        }

        public IEnumerable<ICondition> Conditions { get; private set; }

        protected override void Init()
        {
            foreach (var condition in Conditions)
            {
                condition.OnProgress += condition_OnProgress;
                condition.OnFullfilled += condition_OnFullfilled;
                condition.Activate();
            }
        }

        protected override void Deinit()
        {
            foreach (var condition in Conditions)
            {
                condition.OnProgress -= condition_OnProgress;
                condition.OnFullfilled -= condition_OnFullfilled;
            }
        }

        private void condition_OnFullfilled( object sender, ConditionEventArgs args )
        {
            // A fulfilled child flagged CancelOtherConditions completes the composite at once,
            // whatever state the other children are in.
            if (Conditions.Any(c => c.CancelOtherConditions && c.Fulfilled))
            {
                Fulfilled = true;
                return;
            }

            // Otherwise every child must be fulfilled or optional: with three children, two
            // fulfilled and one optional but unfulfilled, the count is 3 of 3 and the composite
            // completes. This check runs only when a child fires OnFullfilled.
            if (Conditions.Count(each => each.Fulfilled || each.Optional) == Conditions.Count())
            {
                Fulfilled = true;
            }
        }

        private void condition_OnProgress( object sender, ConditionEventArgs args )
        {
        }

        public override void InitParam( IGraphSerializer param )
        {
            // No parameterization available yet.
        }
    }
}
