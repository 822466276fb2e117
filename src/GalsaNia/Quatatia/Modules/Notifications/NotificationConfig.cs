/*
 * Bundles what a popup needs: the notification component type, its buttons and its data; the
 * single-button constructor wraps the button in a one-element array.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Notifications
{
	public class NotificationConfig
	{
		public Type Type;

		public IEnumerable<NotificationButton> Buttons;

		public INotificationData Data;

		public NotificationConfig(Type notificationType, IEnumerable<NotificationButton> buttons, INotificationData data)
		{
			Type = notificationType;
			Buttons = buttons;
			Data = data;
		}

		public NotificationConfig(Type notificationType, NotificationButton button, INotificationData data) : this(notificationType, new[] { button }, data)
		{
		}
	}
}
