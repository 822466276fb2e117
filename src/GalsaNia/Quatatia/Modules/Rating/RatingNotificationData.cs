/*
 * Fixed settings for the rating popup: no title or content, user-interaction priority, shown in
 * foreign parks and not while a window is open. Setters on the fixed properties ignore their
 * value.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Rating
{
	public class RatingNotificationData : INotificationData
	{
		
		public string Title { get { return string.Empty; } set { } }
		
		public string Content { get { return string.Empty; } set { } }

		public PopupPriority Priority { get { return PopupPriority.PRIORITY_USER_INTERACTION; } set { } }

		public bool ShowInForeignPark { get { return true; } set { } }

		public bool Minimizeable { get; set; }
		
		public bool ShowWhenWindowOpen { get { return false; } }

		public int Delay { get; set; }
	}
}
