using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Upgrades.Scripts
{
	public class UpgradeInfo
	{
		public VOUpgradeTemplate Template;
		public VOUpgrade Upgrade;
		private int _currentStage;
		private string _buildingId;

		public UpgradeInfo(VOUpgradeTemplate template, VOUpgrade upgrade, int currentStage, string buildingId)
		{
			Template = template;
			Upgrade = upgrade;
			_currentStage = currentStage;
			_buildingId = buildingId;
		}

		public string BuildingId { 
			get {
				return _buildingId;
			} 
			set {
				_buildingId = value;
			}
		}

		public bool MayAccelerate
		{
			get
			{
				// Acceleration is offered only while a completion time is set and some time is
				// left, so planned or already due upgrades cannot be bought off.
				return Upgrade != null && 
					!Upgrade.Finished &&
					Upgrade.CompletionTime != null && 
					Upgrade.CompletionTime.GetRemainingSeconds() > 0;
			}
		}

		public bool Upgrading
		{
			get
			{
				return Upgrade != null && (Upgrade.Planned || Upgrade.Started);
			}
		}

        /// <summary>
        /// Checks if the upgrade is already upgraded.
        /// </summary>
		public bool Upgraded
		{
			get
			{
                return Upgrade != null && Upgrade.Finished;
			}
		}
		
		/// <summary>
		/// Returns if the upgrade is unlocked, by the unlock module, or is alwasys unlocked.
		/// </summary>
		public bool IsUnlocked
		{
			get
			{
                return String.IsNullOrEmpty(Template.UnlockedObject) || ServiceLocator.Instance.GetService<IUnlockManager>().IsObjectUnlocked(Template.UnlockedObject);
			}
		}
		
		/// <summary>
		/// Returns if the next stage may be upgraded.
		/// </summary>
		public bool MayUpgrade
		{
			get
			{
				// Only the stage directly after the current one qualifies, so with stage 2 reached
				// only the stage 3 template can be upgraded.
				return !Upgraded && Template.Stage == _currentStage + 1 && IsUnlocked;
			}
		}

		/// <summary>
		/// Returns if the upgrade completion time should be displayed
		/// </summary>
		public bool DisplaysTime
		{
			get
			{
				// With no upgrade record the template's full duration is displayed, which
				// CompletionText returns.
				return Upgrading || Upgrade == null;
			}
		}
		
		/// <summary>
		/// Returns the CurrentStage.
		/// </summary>
		public int CurrentStage
		{
			get
			{
				return _currentStage;
			}
		}

		/// <summary>
		/// Returns the completion text.
		/// </summary>
		public string CompletionText
		{
			get
			{
				if (Upgrade != null)
				{
					// A planned upgrade without a completion time shows empty text rather than the
					// duration.
					return Upgrade.CompletionTime == null ? string.Empty : Upgrade.CompletionTime.GetRemainingSeconds().timeSpanString();
				}
				return Template.UpgradeDuration.timeSpanString();
			}
		}

		/// <summary>
		/// Returns the upgrade description.
		/// </summary>
		public string Description
		{
			get
			{
				return Loca.Get(Template.Id + "_description");
			}
		}
	}
}
