/*
 * Carries the building data and the show-only-one flag that the upgrade window reads in Init; the
 * building data is fixed at construction.
 */
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;

public class UpgradeWindowAction : BaseWindowAction
{
	public BuildingDataProvider BuildingData
	{ 
		get;
		private set;
	}

	public bool ShowOnlyOne
	{
		get;
		set;
	}

	public UpgradeWindowAction (BuildingDataProvider buildingData, bool showOnlyOne = false)
	{
		BuildingData = buildingData;
		ShowOnlyOne = showOnlyOne;
	}
}
