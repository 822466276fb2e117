/*
 * Makes a building a praying workplace for employees: it reports the template values (up to four
 * workers, no food, no experience) and decides whether a prayer job is on offer. The module acts
 * as its own working place template, and its working place data and id come from the VOPrayingSlot
 * passed in. HasJob refuses while a research or upgrade on the same building is active, and
 * otherwise accepts only once "research_religion" is finished. Work time is updated through
 * WorkingPlace.UpdateWorkTime with the "pray_time" constant. Active means the slot has a
 * completion time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Research;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Praying
{
	public class PrayingModule : IGameEntityModule, IWorkingPlace, IJobProvider, IWorkingPlaceTemplate
	{
		/// <summary>
		/// Same key that FinishPrayingCommand increments when a prayer is added.
		/// </summary>
		public const string STAT_PRAYED = "prayed";

		private VOPrayingSlot _prayingSlot;
		private IGameConstants _constants;

		public GameEntity Owner { get; set; }

		public bool IsWorkerWalking { get;set; }

		#region Implementation of IWorkingPlace

		public IWorkingPlaceTemplate WorkingPlaceTemplate		{ get { return this; }}
		public IWorkingPlaceData WorkingPlaceData				{ get { return _prayingSlot; } }
		public WorkingPlaceType WorkingPlaceType				{ get { return WorkingPlaceType.PRAY; } }	
		public string WorkingPlaceId							{ get { return _prayingSlot.Id; } }
		/// <summary>
		/// Workers may walk on the unassigned, enclosure and enclosure-entrance path groups.
		/// </summary>
		public PathNetwork.PathGroups AllowedPathGroups			{ get { return PathNetwork.PathGroups.UnassignedDudes | PathNetwork.PathGroups.Enclosure | PathNetwork.PathGroups.EnclosureEntrance; } }
		public void UpdateWorkTime(float workBonus)
		{
			// The shared helper gets this place, the bonus and the "pray_time" constant, which is
			// read from the game constants on each call.
			WorkingPlace.UpdateWorkTime(this, workBonus, _constants.GetNumber("pray_time"));
		}

		#endregion

		#region IWorkingPlaceTemplate

		public string WorkingPlaceName							{ get { return "pray"; } }
		public EpochTime CompletionTime							{ get { return _prayingSlot.CompletionTime; } }
		public int MaxWorkers									{ get { return 4; } }
		public int NeededFood									{ get { return 0; } }

		#endregion
		
		public PrayingModule(VOPrayingSlot prayingSlot)
		{
			_prayingSlot = prayingSlot;
			_constants = ServiceLocator.Instance.GetService<IGameConstants>();
		}

		public GalsaNia.Quatatia.Input.ContextMenu.ContextMenuButtonConfig GetJobButtonConfig()
		{
			return new GalsaNia.Quatatia.Input.ContextMenu.ContextMenuButtonConfig
			{
				Icon = GetIcons().FirstOrDefault()
			};
		}

		public IEnumerable<IWorkingOption> GetWorkingOptions()
		{ 
			// Returns null, not an empty sequence, so callers have to handle a null result.
			return null;
		}
		
		public float GetDurabilityLoss(float workTimeSeconds)
		{
			// Durability loss is one per second of work through the template property, so 30
			// seconds gives 30.
			return ((IWorkingPlaceTemplate)this).DurabilityLoss * workTimeSeconds;
		}
		
		public float GetDurabilityLossUnits()
		{
			// Any call throws, because this place has no per-unit durability loss.
			throw new NotSupportedException();
		}

		public float GetExperienceGain(float workTimeSeconds)
		{
			return 0;
		}
		
		public int GetNeededFood()
		{
			// WorkingPlaceTemplate is this module, so the result is always NeededFood, which is 0.
			return WorkingPlaceTemplate != null ? WorkingPlaceTemplate.NeededFood : 0;
		}

		public void PlayStateEffect()
		{
			
		}

		public void ResetStateEffect()
		{
			
		}

		public void InitializeSlaveAnimationController(AutoAnimationController masterController)
		{
			
		}

		public IEnumerable<string> GetIcons(EmployeeDataProvider employee = null)
		{
			// The first icon is also used for the job button in GetJobButtonConfig.
			return new[]{"icon_pray"};
		}

		public WorkingPlaceResultType ResultType			{ get { return WorkingPlaceResultType.None; } }

		public HasJobResultType HasJob(IEnumerable<ActivityType> jobType)
		{
			//Check if research is running
			if(Owner.HasModule<ResearchSlotModule>() && Owner.GetModule<ResearchSlotModule>().Active){
				// A running research on the building blocks praying.
				return HasJobResultType.None;
			}
			
			//Check if upgrade is running
			if(Owner.HasModule<UpgradeModule>() && Owner.GetModule<UpgradeModule>().Active)
			{
				return HasJobResultType.None;
			}
			
			//Check if Religion Research is done
			var researchManager = ServiceLocator.Instance.GetService<IResearchManager>();
			// Once both activities are idle, the religion research alone decides acceptance.
			if(researchManager.IsResearchFinished ("research_religion"))
			{
				return HasJobResultType.Accept;
			}
			else{
				return HasJobResultType.None;
			}
			
		}

		public bool VisualizeCause(HasJobResultType cause, GameEntity employee, IMessageBus bus)
		{
			return false;
		}

		public List<ActivityType>   ActivityTypes		
		{ 
			// Only the NONE activity type is listed, and a new list is built on each read.
			get  { return ActivityTypeExtensions.AsList(ActivityType.NONE).ToList(); }
		}
		
		public float                DurabilityLoss		
		{ 
			get { return 1; }
		}
		
		public float                ExperienceGain		
		{ 
			get { return 0f; }
		}

		public List<uint> ValidLifePhases
		{
			// Life phases 1 to 4 are allowed, in a new list on each read.
			get { return new uint[] {1,2,3,4}.ToList(); }
		}

		public List<Employees.Skills.SkillType> ValidSkills
		{
			// Only the WISDOM_RELIGION skill is valid here.
			get { return new []{Employees.Skills.SkillType.WISDOM_RELIGION}.ToList();}
		}

		public bool Active
		{
			get {
				return _prayingSlot.CompletionTime != null;
			}
		}
	}
}
