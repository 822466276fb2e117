/*
 * Fills an upgrade window from its action's building data. It sets a generic title, and for
 * buildings other than the population type it switches the list to the standard item prefab and
 * shows that building's own name and icon. It then gives the upgrade view the building id, the
 * owner's upgrade module and the show-only-one flag, and refreshes it last.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Upgrades.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;


namespace GalsaNia.Quatatia.Modules.Upgrade
{
	public class UpgradeWindow : BaseWindow<UpgradeWindowAction>
	{
		public Text Title;
		public Image BuildingImage;
		public UpgradeView UpgradeView;
		public GameObject StandartUpgradeItemRenderer;

		public UpgradeWindow ()
		{
		}

		public override void OnAwake ()
		{
			base.OnAwake ();
		}

		protected override void Init ()
		{
			base.Init ();

			if (Title != null)
			{
				Title.text = Loca.Get ("upgrade_window_title");
			}

			// Population buildings keep the generic title set above and the list's own prefab.
			if (_windowAction.BuildingData.BuildingType != BuildingType.POPULATION)
			{
				UpgradeView.SwipeListConfig.Prefab = StandartUpgradeItemRenderer;
				if (Title != null)
				{
					Title.text = Loca.Get ("building_" + _windowAction.BuildingData.Template.id + "_name");
				}
				if (BuildingImage != null)
				{
					BuildingImage.sprite = IconUtils.GetIcon("buildings/" + _windowAction.BuildingData.Template.id);
				}
			}

			UpgradeView.BuildingId = _windowAction.BuildingData.Data.building_id;
			UpgradeView.SetModule(_windowAction.BuildingData.Owner.GetModule<Upgrades.UpgradeModule>());
			UpgradeView.SetShowOnlyOne (_windowAction.ShowOnlyOne);
			UpgradeView.Refresh ();
		}
	}
}
