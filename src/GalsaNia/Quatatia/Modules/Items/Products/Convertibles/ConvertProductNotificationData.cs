/*
 * Notification data that also carries the user product to convert, which is read back when the
 * confirm button fires.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles
{
	public class ConvertProductNotificationData : StandardNotificationData
	{
		public ConvertProductNotificationData ()
		{
		}

		public IUserProduct ProductToConvert {
			get;
			set;
		}

	}
}
