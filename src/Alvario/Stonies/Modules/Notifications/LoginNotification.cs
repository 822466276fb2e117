/*
 * Login popup. ProcessData fills the title and description from LoginNotificationData and labels
 * the username and password fields with localized strings. OnAwake makes both input fields
 * editable. LoginNotificationData carries the popup texts and an Email value. Its Priority and
 * ShowInForeignPark have private setters that nothing here assigns, so they keep their default
 * values.
 */
namespace Alvario.Stonies.Modules.Notifications
{
    using GalsaNia.Quatatia.Modules.Notifications;
    using GalsaNia.Quatatia.Services;
    using UnityEngine;
    using UnityEngine.UI;

    using Image = UnityEngine.UI.Image;

    public class LoginNotification : AbstractNotification<LoginNotificationData>
    {
        [SerializeField]
        public Image ImgIcon;

        [SerializeField]
        public Text TxtTitle;

        [SerializeField]
        public Text TxtDesc;

        [SerializeField]
        public Text TxtPlaceHolderUsername;

        [SerializeField]
        public Text TxtPlaceHolderPassword;

        [SerializeField]
        public InputField InUsername;

        [SerializeField]
        public InputField InPassword;

        [SerializeField]
        public Text TxtLabelUsername;

        [SerializeField]
        public Text TxtLabelPassword;

        protected override void ProcessData(LoginNotificationData data)
        {
            // The base call runs first, so the texts set below are written after anything it sets.
            base.ProcessData(data);

            this.TxtDesc.text = data.Content;
            this.TxtTitle.text = data.Title;
            // Each placeholder shares its localization key with the matching label, so the two
            // always show the same text.
            this.TxtPlaceHolderUsername.text = Loca.Get("popup_username_placeholder");
            this.TxtPlaceHolderPassword.text = Loca.Get("popup_password");
            this.TxtLabelUsername.text = Loca.Get("popup_username_placeholder");
            this.TxtLabelPassword.text = Loca.Get("popup_password");
        }

        public override void OnAwake()
        {
            base.OnAwake();

            // Runs after the base OnAwake, so both fields end up editable whatever state the base
            // leaves them in.
            this.InPassword.interactable = this.InUsername.interactable = true;
        }
    }

    public class LoginNotificationData : INotificationData
    {
        public LoginNotificationData()
        {
        }

        public string Title { get; set; }

        public string Content { get; set; }

        public PopupPriority Priority { get; private set; }

        public bool ShowInForeignPark { get; private set; }

        public string Email { get; set; }
    }
}
