namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    using GalsaNia.Quatatia.Modules.Notifications;
    
    /// <summary>
    /// DeleteAccountNotification
    /// </summary>
    public class DeleteAccountNotification : AbstractNotification<StandardNotificationData>
    {
        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected override void ProcessData(StandardNotificationData data)
        {
            this.Title.text = data.Title;

            // The password field is reset each time the dialog opens, so an earlier entry is not
            // kept.
            this.Password.value = this.Password.defaultText;
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public UILabel Title;

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public UIInput Password;
    }
}
