/*
 * Drives the info panel for a park extension. It compares each product the extension costs with
 * how many the user owns, shows the total as "owned/needed", and switches the buy and finish
 * buttons. Init resolves the extension manager and user, then assigns ExtensionData, whose setter
 * runs a refresh. It then calls Refresh(true) so the panel is filled even while inactive.
 * FinishConstruction passes the same data provider to the extension manager to extend the park.
 */
namespace GalsaNia.Quatatia.Modules.Extension.Scripts
{
	using System;
	using System.Linq;
	using UnityEngine;
	using Items.Products;
	using Quatatia.Modules.Info.Scripts;
	using Modules.Extension;
	using Quatatia.User;
	using Core.Game.Entities;

	public class ExtensionIngameInfo : ResourceIngameInfo
	{
		private ExtensionBuildingDataProvider _extensionData;
		private IExtensionManager _extensionManager;
		private IUser _user;
		
		public ExtensionBuildingDataProvider ExtensionData
		{
			get { return _extensionData; }
			// Every assignment refreshes the panel at once, so the services used by Refresh must
			// already be resolved; Init sets them first for this reason.
			set 
			{ 
				_extensionData = value;
				Refresh();
			}
		}

		public override void Init()
		{
			base.Init();
			var serviceLocator = Core.Service.ServiceLocator.Instance;
			_extensionManager = serviceLocator.GetService<IExtensionManager>();
			_user = serviceLocator.GetService<IUserManager>().User;
			ExtensionData = Entity.GetModule<ExtensionBuildingDataProvider>();
			Refresh(true);
		}

		public void FinishConstruction()
		{
			_extensionManager.ExtendPark(ExtensionData);
		}

		protected override void Refresh(bool forceRefresh = false)
		{
			// Reset on each refresh, and set again below only when every cost is fully covered.
			_forceShow = false;
			var productUserCounts = new System.Collections.Generic.List<ProductUserCount>();
			var anyProductIsGreen = true;
			foreach (var produCost in _extensionData.Extension.Cost)
			{
				var product = _productManager.GetTemplate(produCost.ProductId);
				var userCount = _productManager.GetProductCount(produCost.ProductId);

				// The buy button stays visible only if no product with a Price of 0 is short; a
				// short product with a nonzero price does not hide it.
				if (product.Price == 0 && userCount < produCost.Quantity)
				{
					anyProductIsGreen = false;
				}

				productUserCounts.Add(new ProductUserCount 
				                      { 
					Product = product, 
					Count = produCost.Quantity, 
					UserCount = userCount 
				});
			}

			// Owned counts are capped at each requirement, so a surplus of one product cannot hide
			// a shortage of another. Example: needs 5 wood (owns 7) and 3 stone (owns 1), so max =
			// 8 and userMax = 5 + 1 = 6, and the label reads "6/8".
			var max = productUserCounts.Sum(e => e.Count);
			var userMax =  productUserCounts.Sum(e => Math.Min(e.UserCount, e.Count));

			if (userMax == max)
			{
				_forceShow = true;
			}

			// The widgets are updated only when all costs are met, the panel is active, or the
			// caller forces it; otherwise only the counts are computed.
			if(_forceShow || this.gameObject.activeSelf || forceRefresh)
			{
				base.SetData(productUserCounts);

		        TimeLabel.text = string.Format("{0}/{1}", userMax, max);

				BuyButton.gameObject.SetActive(anyProductIsGreen);
				FinishButton.gameObject.SetActive(userMax == max);
				// The start button is hidden in every case here, since this panel offers only
				// buying or finishing.
				StartButton.gameObject.SetActive(false);

				ProductParent.gameObject.SetActive(true);
			}


		}
		
	}
}
