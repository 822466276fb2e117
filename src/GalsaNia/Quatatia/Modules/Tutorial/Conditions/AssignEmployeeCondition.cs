/*
 * Raises Progress each time an employee is assigned to the working place given by the
 * "workingPlaceId" parameter.
 */
using GalsaNia.Assets.Quatatia.Modules.Employees.Messages;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
	public class AssignEmployeeCondition : TutorialCondition
	{
		private string _workingPlaceId;

		public AssignEmployeeCondition(int id, IMessageBus bus)
			: base(id, bus, 1)
		{ }

		public override void InitParam(IGraphSerializer param)
		{
			if (param.GetAttribute("name", string.Empty) == "workingPlaceId")
			{
				_workingPlaceId = param.GetAttribute("value", string.Empty);
			}
		}

		protected override void Init()
		{
			Subscribed(_bus.Subscribe<AssignEmployeeMessage>(OnEmployeeAssigned));
		}

		protected override void Deinit()
		{}

		private void OnEmployeeAssigned(AssignEmployeeMessage msg)
		{
			// Without that parameter the id stays null, so only a message whose WorkingPlaceId is
			// null counts.
			if (msg.WorkingPlaceId == _workingPlaceId)
			{
				Progress++;
			}
		}
	}
}
