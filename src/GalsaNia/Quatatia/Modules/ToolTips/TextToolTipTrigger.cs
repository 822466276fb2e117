using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.ToolTips
{
	/// <summary>
	/// Text tool tip trigger.
	/// </summary>
	public class TextToolTipTrigger : BaseToolTipTrigger
	{
		/// <summary>
		/// The key for localization. The tooltip text contains this value.
		/// </summary>
		public string LocaKey;

		/// <summary>
		/// LocaKey is resolved when the tooltip is shown, not when the trigger is created.
		/// </summary>
		protected override IToolTipConfig CreateToolTipConfig()
		{
			return new ToolTipConfig(Loca.Get(LocaKey), this);
		}
	}
}
