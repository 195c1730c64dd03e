/*
 * User settings contract: account details, feature, sound and animation toggles, avatar, language,
 * timezone, notification filters and the visitor cap.
 */
namespace GalsaNia.Quatatia.Modules.Settings
{
    public interface ISettings
    {
        string Email { get; set; }

        AccountType AccountType { get; set; }

        bool AllowFriendRequests { get; set; }

        bool AnimationsDisabled { get; set; }

        int AvatarId { get; set; }

        /// <summary>
        /// ChangeEmailEnabled and ChangePasswordEnabled have only getters, so they cannot be set
        /// through this interface.
        /// </summary>
        bool ChangeEmailEnabled { get; }

        bool ChangePasswordEnabled { get; }

        bool DisplayPremiumPopup { get; set; }

		bool IsVerified { get; set; }

        string LanguageCode { get; set; }

        bool NickpageEnabled { get; set; }

        /// <summary>
        /// The popup filter uses the NotificationFilter flags enum, while the system filter level
        /// below is a plain int.
        /// </summary>
        NotificationFilter PopupNotificationFilterLevel { get; set; }

        bool SoundEnabled { get; set; }

        int SystemNotificationFilterLevel { get; set; }

        string Timezone { get; set; }

        bool VerificationBonusReceived { get; set; }

        /// <summary>
        /// VisitorCap starts at 1, so a zero value here is not a named cap.
        /// </summary>
        VisitorCap VisitorCapLevel { get; set; }

        bool VivariumDisabled { get; set; }

        bool FriendFeatureEnabled { get; set; }

        bool UsernameValidated { get; set; }

        bool HasPaidPremium { get; set; }
    }
}
