/*
 * Bus messages that ask for a popup. ShowPopupMessage carries the popup type, buttons and data,
 * taken from a NotificationConfig or given separately. ShowTextMessage and ShowTextMessageYesNo
 * build a StandardNotification config from plain text and localized button labels.
 */
using System;
using GalsaNia.Core.Messages;
using System.Collections.Generic;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages {
	public class ShowPopupMessage : MessageBase
    {
        public Type PopupType;

        public IEnumerable<NotificationButton> Buttons;

        public INotificationData Data;

        public ShowPopupMessage(object sender, NotificationConfig config) : base(sender)
        {
            PopupType = config.Type;
            Buttons = config.Buttons;
            Data = config.Data;
        }

        public ShowPopupMessage(object sender, Type type, IEnumerable<NotificationButton> buttons, INotificationData data) : base(sender) {
			PopupType = type;
			Buttons = buttons;
            Data = data;
		}
	}

    public class ShowTextMessage : ShowPopupMessage
    {
        /// <summary>
        /// When buttons is null, a single localized OK button with no callback is supplied; an
        /// empty array is kept as given.
        /// </summary>
        public ShowTextMessage(object sender, string text, string title, string icon = null, NotificationButton[] buttons= null, bool showInForeignPark = false, NotificationDelegate onClose = null) : base(sender, new NotificationConfig(typeof(StandardNotification), buttons == null ? new[] {new NotificationButton(Loca.Get("alert_button_ok"), null) } : buttons, new StandardNotificationData()
        {
            Title = title,
            Content = text,
            Icon = icon,
            ShowInForeignPark = showInForeignPark,
            OnClose = onClose
        }))
        {
        }

        /// <summary>
        /// Wraps one button in an array; showInForeignPark and onClose keep their defaults.
        /// </summary>
        public ShowTextMessage(object sender, string text, string title, string icon, NotificationButton button) : this(sender, text, title, icon, new[] { button })
        {
        }
    }

    public class ShowTextMessageYesNo : ShowPopupMessage
    {
        /// <summary>
        /// Yes runs onYesDelegate; No gets a null callback, just like the OK button of
        /// ShowTextMessage.
        /// </summary>
        public ShowTextMessageYesNo(object sender, string text, string title, string icon = null, NotificationButton.NotificationDelegate onYesDelegate = null) : base(sender, new NotificationConfig(typeof(StandardNotification),
            new[]
            {
                new NotificationButton(Loca.Get("alert_button_yes"), onYesDelegate),
                new NotificationButton(Loca.Get("alert_button_no"), null)
            }, new StandardNotificationData()
            {
                Title = title,
                Content = text,
                Icon = icon
            }))
        {
        }
    }
}
