namespace GalsaNia.Quatatia.Modules.Settings.DataTransfer
{
    /// <summary>
    /// VO for the response after changing the email address.
    /// </summary>
    public class ChangeEmailResponse
    {
        /// <summary>
        /// Result true/false
        /// </summary>
        /// <value><c>true</c> if result; otherwise, <c>false</c>.</value>
        public bool Result { get; set; }
        
        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>The email.</value>
        public string Email { get; set; }
    }
}
