namespace GalsaNia.Quatatia.Modules.Settings.Messages
{
    using GalsaNia.Core.Messages;

    /// <summary>
    /// The SettingsChangedMessage enables user controls to notify others of changed settings.
    /// </summary>
    public class SettingsChangedMessage : MessageBase
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsChangedMessage"/> class.
        /// </summary>
        /// <param name="sender">Specifies the object that sent the message.</param>
        /// <param name="settings">The settings.</param>
        public SettingsChangedMessage(object sender, ISettings settings)
            : base(sender)
        {
            // Receivers read the settings through this message; the constructor makes no copy.
            this.Settings = settings;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>The settings.</value>
        public ISettings Settings { get; private set; }

        #endregion Public Properties
    }
}
