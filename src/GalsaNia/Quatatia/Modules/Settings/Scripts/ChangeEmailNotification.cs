namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    using GalsaNia.Quatatia.Modules.Notifications;
    
    /// <summary>
    /// Change email notification.
    /// </summary>
    public class ChangeEmailNotification : AbstractNotification<StandardNotificationData>
    {
        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="data">The notification data.</param>
        protected override void ProcessData(StandardNotificationData data)
        {
            this.Title.text = data.Title;

            // Fields go back to their default text each time the dialog opens, so earlier input is
            // not shown again.
            this.Email.value = this.Email.defaultText;
            this.Password.value = this.Password.defaultText;
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public UILabel Title;

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>The email.</value>
        public UIInput Email;

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public UIInput Password;
    }
}
