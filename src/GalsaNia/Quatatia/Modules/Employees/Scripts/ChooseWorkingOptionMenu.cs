namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    // The menu of working options offered when an employee is assigned: one button for each option
    // of its config, like the job menu.
    public class ChooseWorkingOptionMenu : EmployeeChooseJobMenu
    {
    }
}
