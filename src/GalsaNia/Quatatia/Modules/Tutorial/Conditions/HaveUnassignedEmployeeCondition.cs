/*
 * Reports an employee without work. Init adds one if any employee from the employee manager has
 * IsWorking false, and each UnassignEmployeeMessage adds one more.
 */
using System.Linq;
using GalsaNia.Assets.Quatatia.Modules.Employees.Messages;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class HaveUnassignedEmployeeCondition : TutorialCondition
    {
        public HaveUnassignedEmployeeCondition(int id, IMessageBus bus) : base(id, bus, 1) { }

        public override void InitParam( IGraphSerializer param ) { }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<UnassignEmployeeMessage>(OnEmployeeUnassigned));                        
            if ( ServiceLocator.Instance.GetService<IEmployeeManager>().GetEmployees().Any(e => !e.IsWorking ))
            {
                Progress++;
            }
        }

        protected override void Deinit()
        {
        }

        private void OnEmployeeUnassigned( UnassignEmployeeMessage msg )
        {
            // Every unassignment message counts, without checking which employee it concerns or
            // whether that employee is still unassigned.
            Progress++;
        }
    }
}
