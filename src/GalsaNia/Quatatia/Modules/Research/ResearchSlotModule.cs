/*
 * Presents one research slot as a working place and job provider, reading its template from the
 * slot's research and its state from the slot. Work-time updates recompute timing from the
 * research duration and then ask the owner's ResearchEntityModule to refresh its next finishable
 * slot. HasJob decides whether employees may work here, and VisualizeCause reports only the
 * not-started case.
 */
using System.Collections.Generic;
using System.Linq;

using GalsaNia.Animations;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Jobs;
using static GalsaNia.Quatatia.Modules.Paths.PathNetwork;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Modules.Praying;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Research
{
	public class ResearchSlotModule : IGameEntityModule, IWorkingPlace, IJobProvider
	{
		IResearchSlot _slot;
		/// <summary>
		/// Looked up from Owner on first use and cached once found.
		/// </summary>
		ResearchEntityModule _researchModule;

		public ResearchSlotModule(IResearchSlot slot)
		{
			_slot = slot;
		}

		public GameEntity Owner { get; set; }

		public bool IsWorkerWalking { get; set; }
		public IWorkingPlaceTemplate WorkingPlaceTemplate { get { return _slot.Research; } }
		public IWorkingPlaceData WorkingPlaceData { get { return _slot; } }
		public WorkingPlaceType WorkingPlaceType { get { return WorkingPlaceType.RESEARCH_SLOT; } }
		/// <summary>
		/// Falls back to "research" when the slot has no research assigned.
		/// </summary>
		public string WorkingPlaceName { get { return _slot.Research != null ? _slot.ResearchId : "research"; } }
		public PathGroups AllowedPathGroups { get { return PathGroups.UnassignedDudes | PathGroups.Enclosure | PathGroups.EnclosureEntrance; } }
		public string WorkingPlaceId { get { return _slot.Id; } }

		public void UpdateWorkTime(float workBonus)
		{
			WorkingPlace.UpdateWorkTime(this, workBonus, _slot.Research.Duration);
			RefreshTimeLabel();
		}

		public float GetDurabilityLoss(float workTimeSeconds)
		{
			// Loss per second times seconds; 0.5 over 120 seconds gives 60.
			return _slot.Research.DurabilityLoss * workTimeSeconds;
		}

		public float GetDurabilityLossUnits()
		{
			return _slot.Research.DurabilityLoss;
		}

		public float GetExperienceGain(float workTimeSeconds)
		{
			return _slot.Research.ExperienceGain * workTimeSeconds;
		}

		public int GetNeededFood()
		{
			// Needs no food (0) when no research is assigned.
			return WorkingPlaceTemplate != null ? WorkingPlaceTemplate.NeededFood : 0;
		}

		public IEnumerable<VOReward> Rewards { get { return _slot.Research.Rewards; } }

		void RefreshTimeLabel()
		{
			// The lookup repeats on each call until the owner provides the module; without it, the
			// refresh is skipped.
			if (_researchModule == null)
			{
				_researchModule = Owner.GetModule<ResearchEntityModule>();
			}

			if (_researchModule != null)
			{
				_researchModule.RefreshNextFinishableSlot();
			}
		}

		public EpochTime CompletionTime { get { return _slot.CompletionTime; } }

		public int MaxWorkers { get { return 4; } }
		public float WorkBonus { get { return _slot.WorkBonus; } }

		public void PlayStateEffect()
		{
		}

		public void ResetStateEffect()
		{
		}

		public ContextMenuButtonConfig GetJobButtonConfig()
		{
			return new ContextMenuButtonConfig()
			{
				Icon = GetIcons().FirstOrDefault()
			};
		}

		public IEnumerable<IWorkingOption> GetWorkingOptions()
		{
			return null;
		}

		public WorkingPlaceResultType ResultType { get { return WorkingPlaceResultType.None; } }

		public HasJobResultType HasJob(IEnumerable<ActivityType> types)
		{
			// Checks run in order: an active upgrade or prayer, or no research, give None; unmet
			// activity types give MissingTool; a slot not yet started gives ResearchNotStarted;
			// otherwise Accept.
			if (Owner.HasModule<UpgradeModule>() && Owner.GetModule<UpgradeModule>().Active)
			{
				return HasJobResultType.None;
			}

			if (Owner.HasModule<PrayingModule>() && Owner.GetModule<PrayingModule>().Active)
			{
				return HasJobResultType.None;
			}

			if (WorkingPlaceTemplate == null)
			{
				return HasJobResultType.None;
			}

			if (!WorkingPlaceTemplate.ActivityTypes.IsMet(types))
			{
				return HasJobResultType.MissingTool;
			}

			if (!_slot.Started)
			{
				return ResearchHasJobType.ResearchNotStarted;
			}

			return HasJobResultType.Accept;
		}

		public bool VisualizeCause(HasJobResultType cause, GameEntity employee, IMessageBus bus)
		{
			// Only the not-started result returns true; every other cause returns false.
			if (cause == ResearchHasJobType.ResearchNotStarted)
			{
				return true;
			}

			return false;
		}

		public void InitializeSlaveAnimationController(AutoAnimationController masterController)
		{
		}

		public IEnumerable<string> GetIcons(EmployeeDataProvider employee = null)
		{
			return new[] { "research_icon" };
		}

		/// <summary>
		/// A slot counts as active while it is planned or started.
		/// </summary>
		public bool Active { get { return _slot.Planned || _slot.Started; } }
	}
}
