/*
 * After the base refresh, shows the living-place icon for the building and current stage, and the
 * localised template name, in an upgrade slot; each UI element is optional.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Upgrades.Scripts
{
	public class LivingPlaceUpgradeViewModel : UpgradeViewModel 
	{
		public LivingPlaceUpgradeViewModel()
		{
		}

		protected override void Refresh()
		{
			base.Refresh();

			if (UpgradeInfo != null)
			{
				if (UpgradeImage != null)
				{
					UpgradeImage.sprite = IconUtils.GetLivingPlaceUpgradeIcon(UpgradeInfo.BuildingId, UpgradeInfo.CurrentStage);
				}
				if (Name != null)
				{
					Name.text = Loca.Get(UpgradeInfo.Template.Id + "_name");
				}
			}
		}
	}
}
