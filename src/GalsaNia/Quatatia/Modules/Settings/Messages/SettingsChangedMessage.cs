using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Settings.Messages
{
    /// <summary>
    /// message that publishs, when settings changed success
    /// </summary>
    public class SettingsChangedMessage : MessageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GalsaNia.Quatatia.Modules.Settings.Messages.SettingsChangedMessage"/> class.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="settings">Settings.</param>
        public SettingsChangedMessage(object sender, ISettings settings) : base(sender)
        {
            // Carries the settings object that changed, so subscribers can read it from the
            // message; the private setter fixes it after construction.
            this.Settings = settings;
        }
        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>The settings.</value>
        public ISettings Settings { get; private set; }

    }
}
