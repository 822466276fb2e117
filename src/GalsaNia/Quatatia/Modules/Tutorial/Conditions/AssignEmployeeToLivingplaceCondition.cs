/*
 * Raises Progress on every employee assignment to a living place, whichever employee or place it
 * is. It reads no parameters and removes nothing in Deinit.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Employees.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
	public class AssignEmployeeToLivingplaceCondition : TutorialCondition
	{

        public AssignEmployeeToLivingplaceCondition(int id, IMessageBus bus)
			: base(id, bus, 1)
		{ }

		public override void InitParam(IGraphSerializer param)
		{
			
		}

		protected override void Init()
		{
			Subscribed(_bus.Subscribe<EmployeeAssignedToLivingPlaceMessage>(OnEmployeeAssigned));
		}

		protected override void Deinit()
		{}

        private void OnEmployeeAssigned(EmployeeAssignedToLivingPlaceMessage msg)
		{
            Progress++;
		}
    }
}
