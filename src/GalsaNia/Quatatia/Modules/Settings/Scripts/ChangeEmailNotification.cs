using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    /// <summary>
    /// Notification for changing Emailaddress in the settings
    /// </summary>
    public class ChangeEmailNotification : AbstractNotification<StandardNotificationData>
    {
        /// <summary>
        /// Title object
        /// </summary>
        public Text Title;

        /// <summary>
        /// Email object
        /// </summary>
        public InputField Email;

        /// <summary>
        /// the current Password of the user
        /// </summary>
        public InputField Password;

        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="data">Data.</param>
        protected override void ProcessData (StandardNotificationData data)
        {
            Title.text      = data.Title;
            // Both fields are cleared every time data is processed, so an email or password typed
            // in an earlier opening never carries over.
            Email.text      = string.Empty;
            Password.text   = string.Empty;
        }
    } 
}
