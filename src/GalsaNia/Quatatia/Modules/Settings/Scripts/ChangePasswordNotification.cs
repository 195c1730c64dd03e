namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    using GalsaNia.Quatatia.Modules.Notifications;
    
    /// <summary>
    /// Change password notification.
    /// </summary>
    public class ChangePasswordNotification : AbstractNotification<StandardNotificationData>
    {
        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected override void ProcessData(StandardNotificationData data)
        {
            this.Title.text = data.Title;

            // Both password fields are cleared to their default text each time the dialog opens.
            this.OldPassword.value = this.OldPassword.defaultText;
            this.NewPassword.value = this.NewPassword.defaultText;
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public UILabel Title;

        /// <summary>
        /// Gets or sets the old password.
        /// </summary>
        /// <value>The old password.</value>
        public UIInput OldPassword;

        /// <summary>
        /// Gets or sets the new password.
        /// </summary>
        /// <value>The new password.</value>
        public UIInput NewPassword;
    }
}
