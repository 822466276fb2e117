/*
 * Data for one displayed value: its kind, which picks the icon in PopupDisplayViewModel, plus the
 * value and description texts.
 */
namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
	public class PopupDisplayData
	{
		public enum ValueTypes
		{
			Money,
			Premium,
			Xp,
			BreedingChance,
			Custom
		}

		public PopupDisplayData()
		{
		}

		public PopupDisplayData.ValueTypes ValueType { get; set; }

		public string Value { get; set; }

		public string Description { get; set; }
	}
}
