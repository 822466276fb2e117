/*
 * Declares a game entity module that employees are assigned to work through. It reports its
 * allowed path groups and result type, and tracks workers walking to it. From a start cell it
 * picks a working cell, checks whether an employee could accept the job and shows the cause if
 * not. It also supplies the job button, icons and working options.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Jobs;
using static GalsaNia.Quatatia.Modules.Paths.PathNetwork;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public interface IWorkerAssignmentModule : IGameEntityModule
    {
        PathGroups AllowedPathGroups { get; }

        WorkingPlaceResultType ResultType { get; }

        void RegisterWalkingWorker(EmployeeDataProvider employee);

        void DeRegisterWalkingWorker(EmployeeDataProvider employee);

        Cell GetWorkingCell(Cell start);

        void Assign(EmployeeDataProvider employee);

        HasJobResultType CouldAccept(EmployeeDataProvider employee);

        void VisualizeCause(HasJobResultType cause, EmployeeDataProvider employee);

        Input.ContextMenu.ContextMenuButtonConfig GetJobButtonConfig();

        IEnumerable<string> GetIcons(EmployeeDataProvider employee);

        IEnumerable<IWorkingOption> GetWorkingOptions();

        WorkingOptionButtonConfig GetOptionButtonConfig( IWorkingOption option );
    }
}
