namespace GalsaNia.Quatatia.Modules.Settings.DataTransfer
{
    /// <summary>
    /// Data transfer object containing the response from the change email database query.
    /// </summary>
    public class ChangeEmailResponse
    {
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        public bool Result { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>The email.</value>
        public string Email { get; set; }
    }
}
