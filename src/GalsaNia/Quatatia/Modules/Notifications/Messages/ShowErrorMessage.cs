/*
 * Builds an error popup: a StandardNotification with the "error" icon and one localized OK button
 * without a callback, titled with the localized general error text whenever title is null.
 */
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages {
    public class ShowErrorMessage : ShowPopupMessage {

        public ShowErrorMessage(object sender, string text, string title = null) : base(sender, new NotificationConfig(typeof(StandardNotification), new[] { new NotificationButton(Loca.Get("alert_button_ok"), null) }, new StandardNotificationData()
        {
            Title = title != null ? title : Loca.Get("general_error"),
            Content = text,
            Icon = "error"
        })){
		}
	}
}
