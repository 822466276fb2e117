using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.ValueObjects;
using Quatatia.Modules.Boost;
using UnityEngine;
using static GalsaNia.Quatatia.Modules.Paths.PathNetwork;

namespace GalsaNia.Quatatia.Modules.Employees
{
    /// <summary>
    /// A park object that employees work at. The remaining work time follows the summed work bonus
    /// of the assigned employees; subclasses give the duration, the result and the limits.
    /// </summary>
    public abstract class WorkingPlace<TTemplate, TData> : ParkObjectDataProvider<TTemplate, TData>, IWorkingPlace
        where TTemplate : VOParkObjectTemplate
        where TData : VOParkObject
    {
        protected WorkingPlace(GameEntity owner, TTemplate template, TData data, GameEntityType type) : base(owner, template, data, type)
        {
        }

        public abstract IWorkingPlaceTemplate WorkingPlaceTemplate { get; }

        public abstract IWorkingPlaceData WorkingPlaceData { get; }

        public abstract WorkingPlaceType WorkingPlaceType { get; }

        public abstract WorkingPlaceResultType ResultType { get; }

        public abstract int MaxWorkers { get; }

        public string WorkingPlaceId
        {
            get { return Id; }
        }

        /// <summary>
        /// The template id, e.g. the kind of field or supplier.
        /// </summary>
        public string WorkingPlaceName
        {
            get { return Template.id != null ? Template.id.Value : null; }
        }

        public virtual PathGroups AllowedPathGroups
        {
            get { return PathGroups.UnassignedDudes | PathGroups.Enclosure | PathGroups.EnclosureEntrance; }
        }

        public bool IsWorkerWalking { get; set; }

        /// <summary>
        /// The base duration of the work at a work bonus of 1, before the working option.
        /// </summary>
        protected abstract float GetWorkDuration();

        public abstract IEnumerable<string> GetIcons(EmployeeDataProvider employee = null);

        public virtual IEnumerable<IWorkingOption> GetWorkingOptions()
        {
            return null;
        }

        public ContextMenuButtonConfig GetJobButtonConfig()
        {
            return new ContextMenuButtonConfig
            {
                Icon = GetIcons().FirstOrDefault()
            };
        }

        public virtual void UpdateWorkTime(float workBonus)
        {
            WorkingPlace.UpdateWorkTime(this, workBonus, GetWorkDuration());
        }

        public virtual float GetDurabilityLoss(float workTimeSeconds)
        {
            if (WorkingPlaceTemplate == null)
            {
                return 0;
            }
            float factor = WorkingPlace.GetNormalizedWorkTime(GetWorkDuration(), workTimeSeconds, WorkingPlaceData.WorkingOption);
            return WorkingPlaceTemplate.DurabilityLoss * factor * WorkingOption.GetFactor(WorkingPlaceData.WorkingOption);
        }

        public virtual float GetDurabilityLossUnits()
        {
            return WorkingPlaceTemplate != null ? WorkingPlaceTemplate.DurabilityLoss : 0;
        }

        public virtual float GetExperienceGain(float workTimeSeconds)
        {
            if (WorkingPlaceTemplate == null)
            {
                return 0;
            }
            float factor = WorkingPlace.GetNormalizedWorkTime(GetWorkDuration(), workTimeSeconds, WorkingPlaceData.WorkingOption);
            return WorkingPlaceTemplate.ExperienceGain * factor * WorkingOption.GetFactor(WorkingPlaceData.WorkingOption);
        }

        public virtual int GetNeededFood()
        {
            return WorkingPlaceTemplate != null ? WorkingPlaceTemplate.NeededFood : 0;
        }

        public virtual void PlayStateEffect()
        {
        }

        public virtual void ResetStateEffect()
        {
        }

        public virtual void InitializeSlaveAnimationController(AutoAnimationController masterController)
        {
        }
    }

    /// <summary>
    /// Work time rules shared by all working places.
    /// </summary>
    public static class WorkingPlace
    {
        /// <summary>
        /// Sets the completion time for the given summed work bonus. Work already done is kept:
        /// the remaining time is scaled by old bonus / new bonus, e.g. 60 s left for one worker
        /// become 30 s when a second one joins. Without a running job the full duration (times
        /// the working option's duration factor and the boost of the place's kind) starts now.
        /// A bonus of 0 or less means nobody works, and the completion time is cleared.
        /// </summary>
        public static void UpdateWorkTime(IWorkingPlace workingPlace, float workBonus, float duration)
        {
            IWorkingPlaceData data = workingPlace.WorkingPlaceData;
            if (data == null)
            {
                return;
            }

            if (workBonus <= 0)
            {
                data.WorkBonus = 0;
                data.CompletionTime = null;
                return;
            }

            float remainingWork;
            if (data.CompletionTime != null && data.WorkBonus > 0 && data.CompletionTime.GetRemainingSeconds() > 0)
            {
                remainingWork = data.CompletionTime.GetRemainingSeconds() * data.WorkBonus;
            }
            else
            {
                remainingWork = duration * WorkingOption.GetDurationFactor(data.WorkingOption)
                    * ServiceLocator.Instance.GetService<IBoostManager>().GetBoostForWorkingPlace(workingPlace.WorkingPlaceType);
            }

            data.WorkBonus = workBonus;
            data.CompletionTime = EpochTime.FromDelta(Mathf.CeilToInt(remainingWork / workBonus));
        }

        /// <summary>
        /// The share of the work that the given work time covers, from 0 to 1. With a base
        /// duration of 100 s and working option 1 (twice as long) 50 s give 0.25.
        /// </summary>
        public static float GetNormalizedWorkTime(float duration, float workTimeSeconds, int? workingOption)
        {
            float fullDuration = duration * WorkingOption.GetDurationFactor(workingOption);
            if (fullDuration <= 0)
            {
                return 1f;
            }
            return Mathf.Clamp01(workTimeSeconds / fullDuration);
        }
    }
}
