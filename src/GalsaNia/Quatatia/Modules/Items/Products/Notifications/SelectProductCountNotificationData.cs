/*
 * A plain data holder for the product-count popup: its texts, an icon key resolved through
 * IconUtils, a popup priority, a foreign-park visibility flag, and the ProductUserCount the user
 * edits.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Items.Products.Notifications
{
	public class SelectProductCountNotificationData : INotificationData
	{
		public SelectProductCountNotificationData ()
		{
		}

		public string Icon {
			get;
			set;
		}

		public string Title {
			get;
			set;
		}

		public string Content {
			get;
			set;
		}

		public PopupPriority Priority {
			get;
			set;
		}

		public bool ShowInForeignPark {
			get;
			set;
		}

		public ProductUserCount ProductCount {
			get;
			set;
		}
	}
}
