/*
 * Assigns an employee to a working place. Execution hands the assignment to the employee's data
 * provider and then publishes a message naming the employee and the working place. The transfer
 * data records the employee id, working place type, working place id, work bonus and working
 * option under the keys shown.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Assets.Quatatia.Modules.Employees.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
  public class AssignEmployeeCommand : AbstractCommand
  {
    
    private WorkingPlaceAssignmentModule _assignment;

    private EmployeeDataProvider _employee;
    
    public AssignEmployeeCommand(WorkingPlaceAssignmentModule assignment, EmployeeDataProvider employee)
    {
      this._assignment = assignment;
      this._employee = employee;
    }
    
    public override string CommandName
    {
      get
      {
        return "assignEmployeeToWorkingPlace";
      }
    }
    
    protected override void ExecuteCommand()
    {
      this._employee.Assign(this._assignment);
      // Published after Assign, so listeners see the assignment already applied.
      _messageBus.Publish(new AssignEmployeeMessage(this, this._employee.Employee, this._assignment.WorkingPlace.WorkingPlaceName));
    }
    
    protected override void AddTransferData(System.Collections.Generic.Dictionary<string, object> data)
    {
      data.Add("employee_id", this._employee.Id);
      data.Add("working_place_type", this._assignment.WorkingPlaceType.TypeString);
      data.Add("working_place_id", this._assignment.WorkingPlaceId);
      data.Add("work_bonus", this._assignment.WorkingPlace.WorkingPlaceData.WorkBonus);
      data.Add("working_option", this._assignment.WorkingPlace.WorkingPlaceData.WorkingOption);
    }
  }
}
