/*
 * Account-setup popup that takes a username and a password typed twice, and enables the submit
 * button only when local checks pass. ProcessData resets the error texts and validity, pre-fills a
 * saved username and stores the data object. That object's callbacks receive the popup on submit,
 * on name submit and after the close animation. The OnSubmitName callback gets the popup, and
 * SetNameInvalid and SetNameValid let it report a name verdict; SetNameValid also closes the
 * popup. The stored data must be set before Submit, SubmitName or OnCloseAnimFinished run, and it
 * is cleared once closing finishes.
 */
namespace Alvario.Stonies.Modules.Notifications
{
    using System;
    using GalsaNia.Quatatia.Modules.Notifications;
    using GalsaNia.Quatatia.Services;
    using UnityEngine;
    using UnityEngine.UI;

    using Image = UnityEngine.UI.Image;

    public class SetAccountNotification : AbstractNotification<SetAccountNotificationData>
    {
        /// <summary>
        /// Backing field for UsernameValid. ValidateAllInternal overwrites it with whether the
        /// username field is non-empty.
        /// </summary>
        bool _usernameValid = false;

        [SerializeField]
        public Button BtnSubmit;

        [SerializeField]
        public Image ImgIcon;

        [SerializeField]
        public InputField InPassword;

        [SerializeField]
        public InputField InRepeatPassword;

        [SerializeField]
        public InputField InUsername;

        [SerializeField]
        public Text TxtDesc;

        [SerializeField]
        public Text TxtNameInvalid;

        [SerializeField]
        public Text TxtPasswordsDontMatch;

        [SerializeField]
        public Text TxtTitle;

        /// <summary>
        /// Shown or hidden together according to ShowPasswordOptions.
        /// </summary>
        [SerializeField]
        public RectTransform[] PasswordOptions;

        public bool UsernameValid
        {
            get
            {
                return this._usernameValid;
            }

            // Setting the flag triggers a full revalidation, which recomputes the flag from the
            // username field. The assigned value is therefore only kept when it agrees with that
            // field.
            set
            {
                this._usernameValid = value;
                this.ValidateAllInternal();
            }
        }

        protected override void ProcessData(SetAccountNotificationData data)
        {
            base.ProcessData(data);

            this.TxtDesc.text = data.Content;
            this.TxtTitle.text = data.Title;
            this.TxtPasswordsDontMatch.text = Loca.Get("popup_passwords_dont_match");

            this.TxtNameInvalid.gameObject.SetActive(false);
            this.TxtPasswordsDontMatch.gameObject.SetActive(false);

            // Validation runs before the saved username is filled in, so the button state reflects
            // the field as it is at this moment.
            this.UsernameValid = false;

            if (!string.IsNullOrEmpty(data.SavedUsername))
            {
                this.InUsername.text = data.SavedUsername;
            }

            // Stored after validation has run; the validation does not read _notificationData.
            this._notificationData = data;

            // The submit button's first child must carry the Text component for its caption.
            this.BtnSubmit.transform.GetChild(0).GetComponent<Text>().text = Loca.Get("alert_button_setaccount");

            this.InPassword.interactable = true;
            this.InRepeatPassword.interactable = true;
            this.InUsername.interactable = true;

            for (var i = 0; i < this.PasswordOptions.Length; i++)
            {
                // Reads the data stored just above; every entry follows the same flag.
                this.PasswordOptions[i].gameObject.SetActive(this._notificationData.ShowPasswordOptions);
            }
        }

        public void Submit()
        {
            // Disabled before the callback so a second click cannot submit again. Only a later
            // validation turns the button back on.
            this.BtnSubmit.interactable = false;
            this._notificationData.OnSubmit(this);
        }

        public void SetNameInvalid(string reason)
        {
            // Clearing the rejected name makes the following validation see an empty username, so
            // submit stays disabled until a new name is typed.
            this.InUsername.text = string.Empty;
            this.TxtNameInvalid.gameObject.SetActive(true);
            this.TxtNameInvalid.text = Loca.Get("popup_username_invalid") + ": " + reason;
            this.TxtNameInvalid.color = Color.red;
            this.UsernameValid = false;
        }

        public void SetNameValid()
        {
            this.TxtNameInvalid.gameObject.SetActive(true);
            this.TxtNameInvalid.text = Loca.Get("popup_username_valid");
            // Green built from 0–255 channel values (5, 152, 0).
            this.TxtNameInvalid.color = new Color(5f / 255f, 152f / 255f, 0);

            // Recomputed from the field, which still holds the accepted name, so submit can become
            // enabled before the popup closes.
            this.UsernameValid = true;
            this.Close();
        }

        /// <summary>
        /// _notificationData is cleared after OnClose runs, so the callback may still read it but nothing may
        /// use it afterwards.
        /// </summary>
        public override void OnCloseAnimFinished()
        {
            if (this._notificationData.OnClose != null)
            {
                this._notificationData.OnClose(this);
            }

            this._notificationData = null;
            // Control goes back to the popup manager only after the data has been dropped.
            this.Manager.CloseCurrentPopup();
        }

        public void ValidateAll()
        {
            // Any earlier name verdict is hidden before rechecking, because the typed name may
            // have changed.
            this.TxtNameInvalid.gameObject.SetActive(false);
            this.ValidateAllInternal();
        }

        /// <summary>
        /// Example: username "a", password "x", repeat "y" shows the mismatch text and disables
        /// submit. With an empty password the repeat field is not compared, and only the username
        /// decides.
        /// </summary>
        private void ValidateAllInternal()
        {
            this._usernameValid = !string.IsNullOrEmpty(this.InUsername.text);

            if (!string.IsNullOrEmpty(this.InPassword.text))
            {
                var passwordsMatch = string.Equals(this.InPassword.text, this.InRepeatPassword.text);

                this.TxtPasswordsDontMatch.gameObject.SetActive(!passwordsMatch);

                this.BtnSubmit.interactable = this._usernameValid && passwordsMatch;
            }
            else
            {
                this.BtnSubmit.interactable = this._usernameValid;
            }
        }

        public void SubmitPassword()
        {
        }

        public void SubmitName()
        {
            // The callback receives this popup, so it can report its outcome through
            // SetNameInvalid or SetNameValid.
            this._notificationData.OnSubmitName(this);
        }
    }

    /// <summary>
    /// OnSubmit is called by Submit, OnSubmitName by SubmitName and OnClose when the close
    /// animation finishes.
    /// </summary>
    public class SetAccountNotificationData : INotificationData
    {
        public Action<SetAccountNotification> OnSubmitName;

        public Action<SetAccountNotification> OnSubmit;

        public Action<SetAccountNotification> OnClose;

        public SetAccountNotificationData()
        {
        }

        public string Title { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Private setter with no assignment here, so the default value is kept.
        /// </summary>
        public PopupPriority Priority { get; private set; }

        public bool ShowInForeignPark { get; private set; }

        /// <summary>
        /// Drives the visibility of every PasswordOptions element.
        /// </summary>
        public bool ShowPasswordOptions { get; set; }

        /// <summary>
        /// When non-empty, it is written into the username field as the popup opens.
        /// </summary>
        public string SavedUsername { get; set; }
    }
}
