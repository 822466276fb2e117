/*
 * Window that shows the player's paintings and painting boxes for one selected theme. Init loads
 * the allowed themes and sets the selection buttons to the first one, LateInit fills the view, and
 * SwitchTheme changes the selected index and fills the view again. Each refill tints the
 * decorations and ambient particles with the theme colour, then passes the theme's paintings to
 * PaintingsArea and its boxes to BoxesWareHouse.
 */
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Helper;
using Quatatia.Modules.CavePaintings.Paintings;
using GalsaNia.Core.Service;
using Quatatia.Modules.CavePaintings.Commands;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System.Linq;
using Quatatia.Modules.Container.ui;

namespace Quatatia.Modules.CavePaintings.UI
{
	public class PaintingsChamberWindow : BaseWindow<Quatatia.Modules.Container.ui.ChamberWindowAction>
	{
		public PaintingsAreaViewModel PaintingsArea;
		public BoxesWarehouseViewModel BoxesWareHouse;
		public List<ThemeSelectionButton> ThemeSelectionButtons;
		public List<Image> ImgDecos;
		public List<ParticleSystem> AmbientParticles;

		private IPaintingsManager _paintingsManager;
		private IEnumerable<PaintingThemes> _paintingThemes;
		/// <summary>
		/// Index into _paintingThemes; it stays 0 until SwitchTheme changes it.
		/// </summary>
		private int _currentSelectedTheme;

		protected override void registerServices()
		{
			base.registerServices();
			_paintingsManager = ServiceLocator.Instance.GetService<IPaintingsManager>();
		}

		protected override void Init()
		{
			base.Init();
			_paintingThemes = _paintingsManager.GetAllowedThemes();
			ThemeSelectionButtons.ForEach(b => b.ChangeState(_paintingThemes.ToList().ElementAt(_currentSelectedTheme)));
		}

		protected override void LateInit()
		{
			base.LateInit();
			Refresh();
		}

		private void Refresh(string paintingId = null)
		{
			SetAmbientColor();

			var userPaintings = _paintingsManager.GetUserPaintings(_paintingThemes.ElementAt(_currentSelectedTheme));
			PaintingsArea.Refresh(userPaintings, paintingId);

			BoxesWareHouse.Refresh(_paintingThemes.ElementAt(_currentSelectedTheme));
		}

		public void SwitchTheme(string themeName)
		{
			// themeName must be a PaintingThemes name in the allowed list. Enum.Parse throws on
			// unknown names, and IndexOf returns -1 for a theme that is not allowed, which makes
			// ElementAt throw.
			PaintingThemes theme = (PaintingThemes)System.Enum.Parse(typeof(PaintingThemes), themeName);
			_currentSelectedTheme = _paintingThemes.ToList().IndexOf(theme);
			ThemeSelectionButtons.ForEach(b => b.ChangeState(theme));
			Refresh();
		}

		public void OnBackButtonClicked()
		{
			OnCloseClicked();
			var action = new ContainerWindowAction(_windowAction.Container);
			_bus.Publish<Navigate>(new Navigate(this, typeof(ContainerWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action, false));
		}

		private void SetAmbientColor()
		{
			Color col = _paintingsManager.GetThemeColor(_paintingThemes.ElementAt(_currentSelectedTheme));

			if (ImgDecos != null)
			{
				foreach (var img in ImgDecos)
					img.color = col;
			}

			if (AmbientParticles != null)
			{
				foreach (var particle in AmbientParticles)
				{
					// The main module is a struct, but setting startColor on this copy still
					// changes the particle system it belongs to.
					var main = particle.main;
					main.startColor = col;
				}
			}
		}
	}
}
