using static GalsaNia.Quatatia.Modules.Paths.PathNetwork;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using System.Collections.Generic;
using GalsaNia.Animations;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;

namespace GalsaNia.Quatatia.Modules.Employees
{
    /// <summary>
    /// Implemented by buildings, statics, plantableObjects and more.
    /// </summary>
    public interface IWorkingPlace 
    {
        /// <summary>
        /// Static template data, shared by all places built from the same definition.
        /// </summary>
        IWorkingPlaceTemplate WorkingPlaceTemplate { get;}
        /// <summary>
        /// Per-instance state that changes while work is running.
        /// </summary>
        IWorkingPlaceData WorkingPlaceData { get; }
        WorkingPlaceType WorkingPlaceType { get;}

        string             WorkingPlaceId           { get; }
        string             WorkingPlaceName         { get; }
        
        PathGroups         AllowedPathGroups        { get; }

        WorkingPlaceResultType ResultType { get; }

        /// <summary>
        /// Upper bound on the number of villagers working here at the same time.
        /// </summary>
        int MaxWorkers { get; }        

        Input.ContextMenu.ContextMenuButtonConfig GetJobButtonConfig();

        // working time updated after time change and scheduling the next event call
        void UpdateWorkTime( float workBonus );

        // planned changes of working places
        float GetDurabilityLoss( float workTimeSeconds );
        /// <summary>
        /// Loss per unit; GetDurabilityLoss takes the work time into account.
        /// </summary>
        float GetDurabilityLossUnits( );
        float GetExperienceGain( float workTimeSeconds );
        int GetNeededFood();

        // to visualize that a workingplace produces
        void PlayStateEffect();

        // unit has left the building, stop visualization
        void ResetStateEffect();

        // for linking an employees animations to the workingplace
        void InitializeSlaveAnimationController( AutoAnimationController masterController );
        bool IsWorkerWalking { get; set; }

        IEnumerable<IWorkingOption> GetWorkingOptions();

        IEnumerable<string> GetIcons(EmployeeDataProvider employee = null);
    }

    /// <summary>
    /// Mutable running state of a working place.
    /// </summary>
    public interface IWorkingPlaceData
    {
        EpochTime CompletionTime { get; set; }
        float WorkBonus { get; set; }
        float DropBonus { get; set; }

        /// <summary>
        /// Null when no working option is chosen; otherwise the Option value of an IWorkingOption.
        /// </summary>
        int? WorkingOption { get; set; }
    }
}
