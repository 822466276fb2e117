/*
 * Displays one painting box as an icon, and assigning Data refreshes the icon at once.
 */
using UnityEngine.UI;
using Quatatia.Modules.CavePaintings.Boxes;
using GalsaNia.Quatatia.Helper;

namespace Quatatia.Modules.CavePaintings.UI
{
	public class PaintingBoxViewModel : ViewModelBehavior
	{
		public Image ImgIcon;

		VOPaintingBox _data;

		public VOPaintingBox Data
		{
			get { return _data; }
			set
			{
				_data = value;
				Refresh();
			}
		}

		void Refresh()
		{
			if (Data == null)
			{
				ImgIcon.gameObject.SetActive(false);
				return;
			}

			// The icon is looked up by the box id, so box id B gives products/icon_B.
			ImgIcon.sprite = IconUtils.GetIcon("products/icon_" + (string)Data.PaintingBoxId);
			ImgIcon.gameObject.SetActive(true);
		}
	}
}
