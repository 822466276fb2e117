/*
 * Shows one upgrade stage of a building: its name, timing, description and lock state, the buttons
 * that apply, the goods it requires against the player's stock, the products it unlocks and the
 * food it needs. Setting UpgradeInfo redraws everything through Refresh, which picks one of four
 * states: locked, upgraded, upgrading or available. Both paged lists are built in OnAwake, so
 * UpgradeInfo must be set after that. A reason passed to SetLockedReason only shows once
 * UpgradeInfo is set again, because SetLockedReason does not redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Research;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Upgrades.Scripts
{
	public class UpgradeViewModel : ViewModelBehavior
	{
		public PagedListConfig PagedListConfig;
		private PagedListProvider<ProductUserCount, Items.Products.Scripts.ProductQuantity> _pagedListProvider;
		public PagedListConfig UnlockProdductConfig;
		private PagedListProvider<ProductUserCount, Items.Products.Scripts.ProductQuantity> _unlockProductProvider;

		public Text Name;
		public Text CompletionTime;
		public Text Description;
		public Button UpgradeButton;
		public Button AccelerateButton;
		public Image Lock;
		public Text LockText;
		public Image IconCheck;
		public Image TimeIcon;
		public GameObject Overlay;
		public Text NeedUnlockText;
		public Image UpgradeImage;
		public GameObject NeededFoodPrefab;

		private string _buildingId;
		private IProductManager _productManager;
		private IEvoLevelProvider _evoLevelProvider;
		private IProductionManager _productionManager;
		private IResearchManager _researchManager;
		private NeededFoodRessource _neededFood;
		private UpgradeInfo _upgradeInfo;


		/// <summary>
		/// Zero means no reason; any other value locks a stage that is not yet upgraded and picks
		/// the message in GetLockedInfoText.
		/// </summary>
		private UpgradeView.LockedReason _lockedReason;

		public UpgradeViewModel ()
		{
		}

		public string BuildingId {
			get { return _buildingId; }
			set { _buildingId = value; }
		}

		public UpgradeInfo UpgradeInfo {
			get { return _upgradeInfo; }
			// Every assignment redraws, including null, which hides the whole object.
			set 
			{
				_upgradeInfo = value;
				Refresh ();
			}
		}

		protected override void registerServices ()
		{
			base.registerServices ();
			_productManager = _serviceLocator.GetService<IProductManager> ();
			_evoLevelProvider = _serviceLocator.GetService<IEvoLevelProvider> ();
			_productionManager = _serviceLocator.GetService<IProductionManager> ();
			_researchManager = _serviceLocator.GetService<IResearchManager> ();
		}

		public override void OnAwake ()
		{
			base.OnAwake ();
			// The null checks keep providers built on an earlier awake, so a repeated OnAwake does
			// not replace them.
			if (_pagedListProvider == null)
			{
				_pagedListProvider = new PagedListProvider<ProductUserCount, Items.Products.Scripts.ProductQuantity> (PagedListConfig)
				{
					UpdateDelegate = UpdateProduct,
					ResetDelegate = ResetProduct
				};
			}
			if (_unlockProductProvider == null)
			{
				_unlockProductProvider = new PagedListProvider<ProductUserCount, Items.Products.Scripts.ProductQuantity> (UnlockProdductConfig)
				{
					UpdateDelegate = UpdateUpgradeProduct,
					ResetDelegate = ResetUpgradeProduct
				};
			}
		}

		/// <summary>
		/// Messages are checked in priority order: missing evo level first, then a set lock reason,
		/// then required researches; if none applies the result is empty.
		/// </summary>
		string GetLockedInfoText ()
		{
			var lockedInfoText = "";

			if (_evoLevelProvider.EvoLevel.Level < UpgradeInfo.Template.EvoLevel)
			{
				// For example, with the player at evo level 3 and the stage needing 5, the text
				// ends with 5.
				lockedInfoText = Loca.Get ("construction_plan_needs_evo") + " " + UpgradeInfo.Template.EvoLevel;
			}
			else if (_lockedReason != 0)
			{
				switch (_lockedReason)
				{
				case UpgradeView.LockedReason.Research:
					lockedInfoText = Loca.Get ("upgrade_locked_reason_research");
					break;
				case UpgradeView.LockedReason.Pray:
					lockedInfoText = Loca.Get ("research_praying_running");
					break;
				case UpgradeView.LockedReason.Production:
					lockedInfoText = Loca.Get ("upgrade_locked_reason_production");
					break;
				case UpgradeView.LockedReason.Baby:
					lockedInfoText = Loca.Get ("upgrade_locked_reason_baby");
					break;
				}
			}
			else
			{
				var neededResearches = _researchManager.GetRequiredResearchesForConstruction (UpgradeInfo.Template.Id);

				// The text appears only when none of the listed researches is finished, and it
				// names just the first of them.
				if (neededResearches != null && neededResearches.Count () > 0 && !neededResearches.Any (research => _researchManager.IsResearchFinished (research.Id)))
				{
					lockedInfoText = string.Format ("{0} {1}", Loca.Get ("construction_plan_needs_research"), Loca.Get ("research_" + neededResearches.First ().Id.Value + "_name"));
				}
			}
			return lockedInfoText;
		}

		protected bool IsLocked ()
		{
			// && binds tighter than ||, so this reads as (not upgraded and (evo too low or a lock
			// reason set)) or not unlocked; an upgraded stage with a lock reason is therefore
			// shown as unlocked unless IsUnlocked is false.
			return !UpgradeInfo.Upgraded && (_evoLevelProvider.EvoLevel.Level < UpgradeInfo.Template.EvoLevel || _lockedReason != 0) || !UpgradeInfo.IsUnlocked;
		}

		protected virtual void Refresh ()
		{
			if (_upgradeInfo == null)
			{
				gameObject.SetActive (false);
				return;
			}
			gameObject.SetActive (true);

			if (Name != null)
			{
				// Stages are zero-based here, so stage 0 is shown as 1, while the icon below uses
				// the raw stage number.
				Name.text = Loca.Get ("upgrade_building_stage") + " " + (UpgradeInfo.Template.Stage + 1);
			}

			if (CompletionTime != null)
			{
				CompletionTime.text = UpgradeInfo.CompletionText;
			}

			if (TimeIcon != null)
			{
				TimeIcon.gameObject.SetActive (UpgradeInfo.DisplaysTime);
			}

			if (Description != null)
			{
				Description.text = UpgradeInfo.Description;
			}

			if (UpgradeImage != null)
			{
				UpgradeImage.sprite = IconUtils.GetIcon ("upgrades/upgrade_building_" + UpgradeInfo.Template.Stage);
			}

			if (IsLocked ())
			{
				if (Lock != null)
				{
					Lock.gameObject.SetActive (true);
				}
				if (LockText != null)
				{
					// The required evo level is shown even when the lock comes from a lock reason
					// or from IsUnlocked.
					LockText.text = UpgradeInfo.Template.EvoLevel.ToString ();
				}
				if (UpgradeButton != null)
				{
					UpgradeButton.gameObject.SetActive (false);
				}
				if (IconCheck != null)
				{
					IconCheck.gameObject.SetActive (false);
				}
				if (AccelerateButton != null)
				{
					AccelerateButton.gameObject.SetActive (false);
				}
				if (Overlay != null)
				{
					Overlay.SetActive (true);
				}
				if (NeedUnlockText != null)
				{
					NeedUnlockText.text = GetLockedInfoText ();
				}
				if (UpgradeImage != null)
				{
					UpgradeImage.gameObject.SetActive (false);
				}
			}
			else
			{
				// At most one of the check icon, upgrade button or accelerate button is visible,
				// depending on whether the stage is done, in progress or still open.
				if (UpgradeInfo.Upgraded)
				{
					if (IconCheck != null)
					{
						IconCheck.gameObject.SetActive (true);
					}
					if (UpgradeButton != null)
					{
						UpgradeButton.gameObject.SetActive (false);
					}
					if (AccelerateButton != null)
					{
						AccelerateButton.gameObject.SetActive (false);
					}
				}
				else if (UpgradeInfo.Upgrading)
				{
					if (IconCheck != null)
					{
						IconCheck.gameObject.SetActive (false);
					}
					if (UpgradeButton != null)
					{
						UpgradeButton.gameObject.SetActive (false);
					}
					if (AccelerateButton != null)
					{
						AccelerateButton.gameObject.SetActive (UpgradeInfo.MayAccelerate);
					}
				}
				else
				{
					if (IconCheck != null)
					{
						IconCheck.gameObject.SetActive (false);
					}
					if (UpgradeButton != null)
					{
						UpgradeButton.gameObject.SetActive (true);
					}
					if (AccelerateButton != null)
					{
						AccelerateButton.gameObject.SetActive (false);
					}
					if (UpgradeButton != null)
					{
						// The button stays visible but cannot be pressed when MayUpgrade is false.
						UpgradeButton.interactable = UpgradeInfo.MayUpgrade;
					}
				}
				if (Lock != null)
				{
					Lock.gameObject.SetActive (false);
				}
				if (Overlay != null)
				{
					Overlay.SetActive (false);
				}
				if (NeedUnlockText != null)
				{
					NeedUnlockText.text = string.Empty;
				}
				if (UpgradeImage != null)
				{
					UpgradeImage.gameObject.SetActive (true);
				}
			}


			List<ProductUserCount> products = new List<ProductUserCount> ();

			foreach (VOProductEntry pl in UpgradeInfo.Template.RequiredProducts)
			{
				// Count is what the stage requires and UserCount is what the player currently
				// holds, so the item can compare them.
				products.Add (new ProductUserCount
					{
						Count = pl.Amount,
						UserCount = _productManager.GetProductCount (pl.ProductId),
						Product = pl.ProductTemplate
					});
			}

			// With no required products the list is cleared.
			_pagedListProvider.UpdateData (products, false);

			List<ProductUserCount> newProducts = new List<ProductUserCount> ();

			// Only conversions tied to this stage count, and each one contributes just the first
			// of its product results.
			foreach (var conversion in _productionManager.GetProductConversionsForBuilding(_upgradeInfo.BuildingId)) {
				if (conversion.UpgradeStage == _upgradeInfo.Template.Stage) {
					newProducts.Add (new ProductUserCount {
						UnlockableProductText = Loca.Get("upgrade_unlock_new"),
						Product = conversion.ProductResults.First().Product
					});
				}
			}

			// Unlocked products are updated whenever the unlock list is configured, also when the
			// stage has no required goods.
			if (UnlockProdductConfig != null)
			{
				_unlockProductProvider.UpdateData (newProducts, false);
			}

			SetNeededFood ();
		}

		/// <summary>
		/// The food entry is created once from the prefab and parented into the required-products
		/// layout with its local transform values kept; later refreshes only update its amount.
		/// </summary>
		void SetNeededFood()
		{
			if (_neededFood == null) {
				var gameObject = Instantiate (NeededFoodPrefab);
				gameObject.transform.SetParent (PagedListConfig.LayoutGroup.transform, false);
				_neededFood = gameObject.GetComponent<NeededFoodRessource> ();
			}
			// Checked again because the prefab may lack the component, in which case no food
			// amount is shown.
			if (_neededFood != null) {
				_neededFood.neededFoodAmount = _upgradeInfo.Template.NeededFood;
				_neededFood.Refresh ();
			}
		}

		protected void UpdateProduct (Items.Products.Scripts.ProductQuantity vm, ProductUserCount data)
		{
			vm.ProductCount = data;
		}

		protected void ResetProduct(Items.Products.Scripts.ProductQuantity vm)
		{
			vm.ProductCount = null;
		}


		protected void UpdateUpgradeProduct (Items.Products.Scripts.ProductQuantity vm, ProductUserCount data)
		{
			// Unlock entries carry no required or held counts, so count highlighting is switched
			// off for them.
			vm.HighlightValidCount = false;
			vm.ProductCount = data;
		}

		protected void ResetUpgradeProduct(Items.Products.Scripts.ProductQuantity vm)
		{
			vm.ProductCount = null;
		}

		/// <summary>
		/// Stores the reason only; call it before setting UpgradeInfo, since nothing redraws here.
		/// </summary>
		internal void SetLockedReason (UpgradeView.LockedReason lockedReason)
		{
			_lockedReason = lockedReason;
		}
	}

}
