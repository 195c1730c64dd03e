/*
 * Holds the current settings and requests account changes. Email change and account deletion take
 * the password, and password change takes the old password.
 */
namespace GalsaNia.Quatatia.Modules.Settings
{
    public interface ISettingsManager
    {
        ISettings Settings { get; set; }

        void ChangeEmail(string newMail, string password);
        void ChangePassword(string oldPassword, string newPassword);
        void DeleteAccount(string password);
        void SaveSettings(ISettings settings);   
        void ChangeAvatar(int id);   
        void ChangeFriendFeatureEnabled(bool value);
    }
}
