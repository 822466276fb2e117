/*
 * Shows the painting boxes stored for one theme as a paged list, and links to the building that
 * produces that theme's boxes. The owning window calls Refresh with a theme, which tints the
 * decorations, passes the manager's boxes to the paged provider and decides whether the
 * go-to-building button is enabled. The provider fills and clears each slot through UpdateBox and
 * ResetBox. A click on a filled slot opens a PaintingPartNotification popup for that box, and a
 * warehouse-changed message re-runs Refresh with the theme stored by the last call.
 */
using UnityEngine;
using GalsaNia.Core.Service;
using Quatatia.Modules.CavePaintings.Boxes;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;
using UnityEngine.UI;
using System.Linq;
using Quatatia.Modules.CavePaintings.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using Quatatia.Modules.CavePaintings.Paintings;

namespace Quatatia.Modules.CavePaintings.UI
{
	public class BoxesWarehouseViewModel : ViewModelBehavior
	{
		public Button BtnToBuilding;
		public PagedListConfig PagedListConfig;
		public List<Image> ImgDecos;

		/// <summary>
		/// Created in OnAwake, so OnAwake must run before Refresh uses it.
		/// </summary>
		private PagedListProvider<VOPaintingBox, PaintingBoxViewModel> _pageContentProvider;
		private IPaintingsManager _paintingsManager;
		private PaintingThemes _currentTheme;

		/// <summary>
		/// Set together with _conversionForBox only when Refresh finds a matching building. Neither
		/// field is cleared when a later Refresh finds none; only the button is disabled.
		/// </summary>
		private BuildingDataProvider _productionBuilding;
		private IProductConversion _conversionForBox;

		protected override void Init()
		{
			_paintingsManager = _serviceLocator.GetService<IPaintingsManager>();
			AddSubscribtionForCleanup(_bus.Subscribe<PaintingBoxWarehouseChangedMessage>(OnPaintingBoxesChanged));
		}

		public override void OnAwake()
		{
			base.OnAwake();

			// The null check keeps the existing provider and its delegates if OnAwake runs again.
			if (_pageContentProvider == null)
				_pageContentProvider = new PagedListProvider<VOPaintingBox, PaintingBoxViewModel>(PagedListConfig)
				{
					UpdateDelegate = UpdateBox,
					ResetDelegate = ResetBox
				};
		}

		public void Refresh(PaintingThemes selectedTheme, bool refreshAgain = true)
		{
			_currentTheme = selectedTheme;
			var col = _paintingsManager.GetThemeColor(selectedTheme);

			foreach (var img in ImgDecos)
				img.color = col;

			var warehouse = _paintingsManager.GetPaintingBoxesForTheme(selectedTheme);
			_pageContentProvider.UpdateData(warehouse, false);
			// The button starts disabled. It is enabled only when Refresh finds a box template for
			// the theme, that template's conversion, and a building of that conversion's type in
			// the current instance.
			BtnToBuilding.interactable = false;

			var paintingBoxTemplates = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IProductManager>().GetTemplates().Where(t => t.HasExtensionData<IPaintingBoxTemplate>() && t.GetExtensionData<IPaintingBoxTemplate>().Theme == selectedTheme).ToList();
			if (paintingBoxTemplates.Count > 0)
			{
				// If several templates match the theme, only the first one's conversion is used.
				var firstPaintingBoxTemplate = paintingBoxTemplates.First();
				var conversion = ServiceLocator.Instance.GetService<IProductionManager>().GetConversion(firstPaintingBoxTemplate);
				if (conversion != null)
				{
					var buildingsOfCurrentInstance = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).Where(e => e.GetModule<BuildingDataProvider>().Template.id.Value.Equals(conversion.BuildingId));

					if (buildingsOfCurrentInstance.Any())
					{
						_productionBuilding = buildingsOfCurrentInstance.First().GetModule<BuildingDataProvider>();
						_conversionForBox = conversion;
						BtnToBuilding.interactable = true;
					}
				}
			}
		}

		void UpdateBox(PaintingBoxViewModel vm, VOPaintingBox data)
		{
			vm.Data = data;
		}

		void ResetBox(PaintingBoxViewModel vm)
		{
			vm.Data = null;
		}

		/// <summary>
		/// Called from the button.
		/// </summary>
		/// <param name="source">Source.</param>
		public void OnPaintingBoxClicked(GameObject source)
		{
			var component = source.GetComponent<PaintingBoxViewModel>();
			// ResetBox sets Data to null on empty slots, so clicks on them do nothing.
			if (component == null || component.Data == null)
				return;

			var config = new NotificationConfig(typeof(PaintingPartNotification), new NotificationButton[0], new PaintingPartNotificationData()
			{
				PaintingPartId = component.Data.PartId,
				PaintingBoxId = (string)component.Data.PaintingBoxId
			});
			_bus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, config));
		}

		public void OnGotToBuildingButtonClicked()
		{
			if (_productionBuilding != null && _conversionForBox != null)
			{
				var action = new ProductionWindowAction(_productionBuilding, ProductionWindowState.Selection, _conversionForBox);
				_bus.Publish<Navigate>(new Navigate(this as object, typeof(ProductionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action, false));
				_bus.Publish<FocusMessage>(new FocusMessage(_productionBuilding.Owner.Spatial.Cell, this, true));
			}
		}

		void OnPaintingBoxesChanged(PaintingBoxWarehouseChangedMessage msg)
		{
			// Before any Refresh call, this uses the enum's default theme.
			Refresh(_currentTheme);
		}
	}
}
