/*
 * Builds the config for a StandardNotification with user-interaction priority, a localized yes
 * button that runs OnConfirmed and, on request, a localized no button.
 */
using System.Collections.Generic;

using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Notifications
{
	public static class NotificationConfigBuilder
	{
		public static NotificationConfig CreatePopupNotificationConfig(string title, string content, NotificationButton.NotificationDelegate OnConfirmed, IEnumerable<IBasePrice> prices, string icon = null, NotificationDelegate OnClose = null, bool showInForeignPark = false, bool showNegativButton = false)
		{
			var buttons = new List<NotificationButton>();
			buttons.Add(new NotificationButton(Loca.Get("alert_button_yes"), OnConfirmed));
			// The no button has no handler, so a click on it only closes the popup.
			if (showNegativButton)
				buttons.Add(new NotificationButton(Loca.Get("alert_button_no")));

			var data = new StandardNotificationData
			{
				Priority = PopupPriority.PRIORITY_USER_INTERACTION,
				Title = title,
				Content = content,
				Icon = icon,
				Prices = prices,
				OnClose = OnClose,
			};


			// Lets PopupManager show this popup while the player is in a park that is not their
			// own.
			data.ShowInForeignPark = showInForeignPark;

			var config = new NotificationConfig(typeof(StandardNotification), buttons, data);

			return config;
		}
	}
}
