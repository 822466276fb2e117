/*
 * Lists a building's upgrade templates in a swipe list: Refresh turns templates into UpgradeInfo
 * entries paired with any matching current upgrade, and the slot delegates hand these and the
 * locked reason to each slot view model. A click plans the chosen template through the upgrade
 * module and closes the containing window, unless production blocks upgrades. SetModule must be
 * called before Refresh or any upgrade-change message, since both read the module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Upgrades.Commands;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Upgrades.Scripts
{
	public class UpgradeView : ViewModelBehavior 
	{
		/// <summary>
		/// Any value other than None locks every template in IsLocked; only Production also blocks
		/// planning in OnUpgradeClicked.
		/// </summary>
		public enum LockedReason
		{
			None,
			Production,
			Pray,
			Research,
			Baby
		}
		
		public BaseWindow ContainerWindow;
		public Button ToggleUpgradeButton;
		public GameObject UpgradeableEffect;
		public SwipeListConfig SwipeListConfig;

		/// <summary>
		/// Gets or sets the building identifier.
		/// </summary>
		public string BuildingId { get; set; }

	    private List<UpgradeInfo> UpgradeInfos = new List<UpgradeInfo>();
		private SwipeListContentProvider<UpgradeViewModel, UpgradeInfo> _pageContentProvider;
		private UpgradeModule _upgradeModule;
		private LockedReason _lockedReason;
		private bool _showOnlyOne;

		public void SetShowOnlyOne(bool showOnlyOne)
		{
			_showOnlyOne = showOnlyOne;
		}

		protected override void Init()
		{
			base.Init();
			
			AddSubscribtionForCleanup(_bus.Subscribe<UpgradeChangedMessage>(OnUpgradeChanged));
		}

		public void SetModule(UpgradeModule module)
		{
			_upgradeModule = module;
		}

		public void SetLockedReason(LockedReason reason)
		{
			_lockedReason = reason;
		}
		
		public void Refresh()
		{
			// The content provider is created on the first Refresh and reused afterwards.
			if (_pageContentProvider == null)
			{
				_pageContentProvider = new SwipeListContentProvider<UpgradeViewModel, UpgradeInfo>(SwipeListConfig)
				{
					UpdateDelegate = UpdateSlot,
					ResetDelegate = ResetSlot
				};
			}

			if(ToggleUpgradeButton != null)
			{
				// The toggle button shows only while the module has no current upgrade.
				ToggleUpgradeButton.gameObject.SetActive(_upgradeModule.GetCurrentUpgrade() == null);
			}
			
			List<VOUpgradeTemplate> templatesToShow = new List<VOUpgradeTemplate>();
			var currentUpgrades = _upgradeModule.CurrentUpgrades;
			if (_showOnlyOne)
			{
				var ordered = _upgradeModule.Templates.OrderBy(tmp => tmp.Id);
				// Picks the first template by id that is unlocked and not already among the
				// current upgrades, finished ones included; e.g. with A finished, B above the
				// player's evo level and C open, C is shown. With any locked reason set, every
				// template is locked, so the fallback picks the first by id.
				var templateToShow =
					ordered.FirstOrDefault(tmp => !IsLocked(tmp) &&
												  !_upgradeModule.CurrentUpgrades.Any(current => current.Template.Id == tmp.Id));

				if (templateToShow == null)
				{
					// Entweder sind alle unlockt, oder das nächste Upgrade ist locked, denn übrigens Fälle
					// wird erst mal das Ende der Upgrades gezeigt, also Locked.
					templateToShow = ordered.FirstOrDefault(tmp => IsLocked(tmp));
				}

				if (templateToShow != null)
				{
					templatesToShow.Add(templateToShow);
				}
			}
			else
			{
				templatesToShow.AddRange(_upgradeModule.Templates);
			}

		    // The same list instance is cleared and refilled, so the list returned by
		    // GetUpgradeInfos changes with each Refresh.
		    UpgradeInfos.Clear();
		    foreach (var template in templatesToShow)
		    {
		        UpgradeInfos.Add(new UpgradeInfo(template, currentUpgrades != null ? currentUpgrades.FirstOrDefault(e => e.UpgradeId == template.Id) : null, _upgradeModule.CurrentStage, BuildingId));
			}
			
			_pageContentProvider.UpdateData(UpgradeInfos);
			
			SwipeListConfig.UpdateDataProvider(_pageContentProvider);
		}

        /// <summary>
        /// Returns true if the given upgrade should be shown locked.
        /// </summary>
        private bool IsLocked(VOUpgradeTemplate template)
        {
            // Example: with no locked reason and evo level 4, a template needing level 5 is locked
            // and one needing level 4 is not.
            return _lockedReason != LockedReason.None || ServiceLocator.Instance.GetService<IEvoLevelProvider>().EvoLevel.Level < template.EvoLevel;
        }

	    private void UpdateSlot(UpgradeViewModel vm, UpgradeInfo data, int index)
		{
			vm.SetLockedReason(_lockedReason);
			vm.UpgradeInfo = data;
		}
		
		private void ResetSlot(UpgradeViewModel vm, int index)
		{
			vm.UpgradeInfo = null;
		}
		
		public void OnUpgradeClicked(GameObject go)
		{
			if(_lockedReason == LockedReason.Production)
			{
				var title = Loca.Get("upgrade_blocked_by_production_title");
				var body = Loca.Get("upgrade_blocked_by_production_content");
				_bus.Publish(new ShowTextMessage(this, body, title));
			}
			else
			{
				var binder = go.GetComponent<Binder>();
				IViewModel vm = binder.GetViewModel();
				// The clicked object must carry a Binder whose view model is an UpgradeViewModel;
				// otherwise model is null and the next line throws.
				UpgradeViewModel model = vm as UpgradeViewModel;

				_upgradeModule.PlanUpgrade(model.UpgradeInfo.Template);

				ContainerWindow.OnCloseClicked();
			}
		}

		/// <summary>
		/// Is called when accelerating an upgrade
		/// </summary>
		/// <param name="go"></param>
		public void OnAccelerateUpgrade(GameObject go)
		{
			_upgradeModule.AccelerateUpgrade();
		}
		
		private void OnUpgradeChanged(UpgradeChangedMessage message)
		{
			
			// Refresh the complete page content, to change the complete state of the upgrade
			Refresh();
		}

		public List<UpgradeInfo> GetUpgradeInfos()
		{
			return UpgradeInfos;
		}
	}
}
