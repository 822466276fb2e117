using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    /// <summary>
    ///     Changes the password
    /// </summary>
    public class ChangePasswordNotification : AbstractNotification<StandardNotificationData>
    {
        /// <summary>
        /// The title.
        /// </summary>
        public Text Title;

        /// <summary>
        /// The old password.
        /// </summary>
        public InputField OldPassword;

        /// <summary>
        /// The new password.
        /// </summary>
        public InputField NewPassword;

        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="data">Data.</param>
        protected override void ProcessData (StandardNotificationData data)
        {
            Title.text          = data.Title;
            // Both password fields are cleared on every open, so neither the old nor the new
            // password from a previous attempt stays on screen.
            OldPassword.text    = string.Empty;
            NewPassword.text    = string.Empty;
        }
    } 
}
