using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    /// <summary>
    ///     Delete account notification.
    /// </summary>
    public class DeleteAccountNotification : AbstractNotification<StandardNotificationData>
    {
        /// <summary>
        /// The title.
        /// </summary>
        public Text Title;

        /// <summary>
        /// The password.
        /// </summary>
        public InputField Password;

        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="data">Data.</param>
        protected override void ProcessData (StandardNotificationData data)
        {
            Title.text   = data.Title;
            // Cleared on every open, so a password typed earlier does not carry over into this
            // confirmation.
            Password.text = string.Empty;
        }
    } 
}
