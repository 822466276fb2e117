/*
 * Registration popup built on the login popup. It adds an email field whose placeholder and label
 * share one localized key, and makes that field editable after the inherited username and password
 * setup.
 */
namespace Alvario.Stonies.Modules.Notifications
{
    using GalsaNia.Quatatia.Services;
    using UnityEngine;
    using UnityEngine.UI;

    using Image = UnityEngine.UI.Image;

    public class RegisterNotification : LoginNotification
    {
        [SerializeField]
        public Text TxtPlaceHolderEmail;

        [SerializeField]
        public InputField InEmail;

        [SerializeField]
        public Text TxtLabelEmail;

        protected override void ProcessData(LoginNotificationData data)
        {
            base.ProcessData(data);

            // The base call already set title and description from the same data, so this writes
            // the same values again.
            this.TxtDesc.text = data.Content;
            this.TxtTitle.text = data.Title;
            this.TxtPlaceHolderEmail.text = Loca.Get("popup_email_placeholder");
            this.TxtLabelEmail.text = Loca.Get("popup_email_placeholder");
        }

        public override void OnAwake()
        {
            base.OnAwake();

            this.InEmail.interactable = true;
        }
    }
}
