/*
 * In-world panel for a building's current upgrade: Init captures that upgrade, subscribes to
 * upgrade changes and renders, and each tick updates the remaining time. Refresh works out which
 * buttons and product rows to show from the upgrade's planned or started state and from whether
 * the player holds all required products, and it sets the building and upgrade icons. The UI
 * actions forward cancel, start and accelerate to the entity's upgrade module.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace GalsaNia.Quatatia.Modules.Upgrades.Scripts
{
	public class UpgradeIngameInfo : ResourceIngameInfo
	{
		public Button CancelButton;
		public Image UpgradeIcon;

		private VOUpgrade _upgrade;
		private IUser _user;

		public UpgradeIngameInfo()
		{
		}
		
		public string Id
		{
			get
			{
				return _upgrade != null ? _upgrade.UpgradeId : string.Empty;
			}
		}
		
		public override void Init()
		{
			base.Init();

			// Captured once; later refreshes, including those from upgrade-change messages, render
			// this same object rather than fetching the module's current upgrade again.
			_upgrade = Entity.GetModule<UpgradeModule>().GetCurrentUpgrade();

			AddSubscribtionForCleanup(_messageBus.Subscribe<UpgradeChangedMessage>(OnUpgradeChanged));

			_user = ServiceLocator.Instance.GetService<IUserManager>().User;

			Refresh(true);
		}

		private void OnUpgradeChanged(UpgradeChangedMessage message)
		{
			Refresh(true);
		}

		protected override void Refresh(bool forceRefresh = false)
		{
			_forceShow = false;

			// True when every required product is in stock, and also true when the template
			// requires none.
			var hasProducts = _upgrade.Template.RequiredProducts.All(e => _productManager.GetProductCount(e.ProductId) >= e.Amount);

			// Sets _forceShow, which lets the block below run even when the panel is inactive and
			// no forced refresh was asked for.
			if (_upgrade.Planned && hasProducts)
			{
				_forceShow = true;
			}

			if (_forceShow || gameObject.activeSelf || forceRefresh)
			{
				List<ProductUserCount> list = new List<ProductUserCount>();
				// Product rows are only listed while planned; otherwise an empty list is passed
				// along with the needed food.
				if (_upgrade.Planned)
				{
					foreach (var entry in _upgrade.Template.RequiredProducts)
					{
						list.Add(new ProductUserCount
						{
							Product = entry.ProductTemplate,
							Count = entry.Amount,
							UserCount = _productManager.GetProductCount(entry.ProductId)
						});
					}
				}
				SetDataWithFood(list, _upgrade.Template.NeededFood);

				// Button states: planned with products shows Start, planned without products shows
				// Buy and the product list, and any upgrade not planned shows Finish; Cancel shows
				// while planned or started.
				if (StartButton != null)
                {
                    StartButton.gameObject.SetActiveWithCheck(_upgrade.Planned && hasProducts);
				}

                ProductParent.gameObject.SetActive(!_upgrade.Started && !hasProducts);				

				if (BuyButton != null)
                {
                    BuyButton.gameObject.SetActiveWithCheck(_upgrade.Planned && !hasProducts);
				}
				
				if (FinishButton != null)
                {
                    FinishButton.gameObject.SetActiveWithCheck(!_upgrade.Planned);
				}

				if (CancelButton != null)
                {
                    CancelButton.gameObject.SetActiveWithCheck(_upgrade.Planned || _upgrade.Started);
				}

				if (Icon != null)
				{
					Icon.sprite = IconUtils.GetIcon(string.Format("buildings/{0}", Entity.GetModule<BuildingDataProvider>().Template.id.Value));
				}
				
				if (UpgradeIcon != null)
				{
					UpgradeIcon.sprite = IconUtils.GetIcon(string.Format("upgrades/upgrade_building_{0}", _upgrade.Template.Stage));
				}

				// Icon and UpgradeIcon are optional here as well.
				if (Entity.GetModule<UpgradeModule>().UpgradeTarget.BuildingType == BuildingType.POPULATION)
				{
					// use the new small icon to display the living place upgrade independent of the size
					if (Icon != null)
					{
						// Uses the stage before the template's stage; e.g. a stage 3 upgrade shows
						// the stage 2 icon.
						Icon.sprite = IconUtils.GetLivingPlaceUpgradeIcon(Entity.GetModule<BuildingDataProvider>().Template.id.Value, _upgrade.Template.Stage - 1);
					}
					if (UpgradeIcon != null)
					{
						UpgradeIcon.gameObject.SetActive(false);
					}
				}

				UpdateTime();
			}
		}
		
		/// <summary>
		/// Aborts the upgrade. Can be called via UI.
		/// </summary>
		public void CancelOrAbortUpgrade()
		{
			Entity.GetModule<UpgradeModule>().CancelOrAbortUpgrade();
		}

		/// <summary>
		/// Starts the upgrade. Can be called via UI.
		/// </summary>
		public void StartUpgrade()
		{
	        Entity.GetModule<UpgradeModule>().StartUpgrade();
		}

		/// <summary>
		/// Accelerates the upgrade. Can be called via UI.
		/// </summary>
		public void FinishUpgrade()
		{
			Entity.GetModule<UpgradeModule>().AccelerateUpgrade();
		}
		
		protected override void OnTick()
		{
			base.OnTick();
			UpdateTime();
		}
		
		private void UpdateTime()
		{
			if (TimeLabel != null)
			{
				TimeLabel.text = _upgrade.CompletionTime == null ? string.Empty : _upgrade.CompletionTime.GetRemainingSeconds().timeSpanString();
			}

            // Once the completion time has passed, the forced showing is cleared.
            if (_upgrade.CompletionTime != null && _upgrade.CompletionTime.GetRemainingSeconds() <= 0) 
            {
                _forceShow = false;
			}
		}
	}
}
