/*
 * Buys a working option and assigns an employee to a working place in one payment command. The
 * base payment request executes first, then the employee is assigned and an assignment message
 * naming the place is published. The transfer data extends the base entries with the employee, the
 * place and its working option.
 */
using System.Collections.Generic;
using GalsaNia.Assets.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class PremiumWorkingOptionRequest : BasePaymentRequest<PremiumWorkingOptionRequest>
    {
        EmployeeDataProvider _employee;
        WorkingPlaceAssignmentModule _assignment;

        public PremiumWorkingOptionRequest(WorkingPlaceAssignmentModule assignment, EmployeeDataProvider employee, Payment.IPrice price) : base(price, 1u)
        {
            _employee = employee;
            _assignment = assignment;
        }

        protected override void ExecuteCommand()
        {
            // The base payment step runs before the assignment, so the assignment and the message
            // follow it.
            base.ExecuteCommand();

            _employee.Assign(_assignment);

            _messageBus.Publish(new AssignEmployeeMessage(this, _employee.Employee, _assignment.WorkingPlace.WorkingPlaceName));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            // Dictionary.Add throws on an existing key, so the base must not already add any of
            // these five keys.
            base.AddTransferData (data);
            data.Add ("employee_id", _employee.Id);
            data.Add ("working_place_type", _assignment.WorkingPlaceType.TypeString);
            data.Add ("working_place_id", _assignment.WorkingPlaceId);
            data.Add ("work_bonus", _assignment.WorkingPlace.WorkingPlaceData.WorkBonus);
            data.Add ("working_option", _assignment.WorkingPlace.WorkingPlaceData.WorkingOption);
        }

        public override string CommandName
        {
            get
            {
                return "buyWorkingOptionAndAssignToWorkplace";
            }
        }
    }
}
