/*
 * Account settings deserialized from JSON by Newtonsoft and exposed through ISettings and IUser.
 * Most fields map to snake_case keys through JsonProperty. Three read-only properties are derived
 * from the data: email and password change permissions from AccountType and IsVerified, and a
 * Username that falls back to a localized placeholder.
 */
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.User.DataTransfer
{
	public class GetAccountSettingsResponse:ISettings, IUser
	{
		private string _username;

		public GetAccountSettingsResponse () {}

		/// <summary>
		/// Id, Email, Role, Timezone and HasPaidPremium have no JsonProperty, so Newtonsoft binds
		/// them by property name.
		/// </summary>
		public int Id
		{
			get;
			set;
		}

		public string Email
		{
			get;
			set;
		}

		public UserRole Role
		{
			get;
			set;
		}

		[JsonProperty("avatar_id")]
		public int AvatarId
		{
			get;
			set;
		}

		[JsonProperty("sound_enabled")]
		public bool SoundEnabled
		{
			get;
			set;
		}

		[JsonProperty("graphic_settings_animations_off")]
		public bool AnimationsDisabled
		{
			get;
			set;
		}

		[JsonProperty("graphic_settings_vivarium_off")]
		public bool VivariumDisabled
		{
			get;
			set;
		}

		[JsonProperty("graphic_settings_visitor_cap")]
		public VisitorCap VisitorCapLevel
		{
			get;
			set;
		}

		[JsonProperty("invite_enabled")]
		public bool AllowFriendRequests
		{
			get;
			set;
		}

		[JsonProperty("is_verified")]
		public bool IsVerified
		{
			get;
			set;
		}

		[JsonProperty("v_bonus_done")]
		public bool VerificationBonusReceived
		{
			get;
			set;
		}

		[JsonProperty("nickpage")]
		public bool NickpageEnabled
		{
			get;
			set;
		}

		[JsonProperty("system_notification_filter")]
		public int SystemNotificationFilterLevel
		{
			get;
			set;
		}

		[JsonProperty("popup_notification_filter")]
		public NotificationFilter PopupNotificationFilterLevel
		{
			get;
			set;
		}

		[JsonProperty("type")]
		public AccountType AccountType
		{
			get;
			set;
		}

		[JsonProperty("display_premium_popup")]
		public bool DisplayPremiumPopup
		{
			get;
			set;
		}

		public string Timezone {
			get;
			set;
		}

		[JsonProperty("language_code")]
		public string LanguageCode
		{
			get;
			set;
		}

		[JsonProperty("friend_feature_enabled")]
		public bool FriendFeatureEnabled
		{
			get;
			set;
		}

		/// <summary>
		/// This flag is set by the server, if the user has validated his username.
		/// </summary>
		[JsonProperty("username_validated")]
		public bool UsernameValidated
		{
			get;
			set;
		}

		public bool HasPaidPremium
		{
			get;
			set;
		}

		public bool ChangeEmailEnabled
		{
			get
			{
				// False only for a verified Portal account. A Portal account that is not verified,
				// or any other account type, gives true.
				return AccountType != AccountType.Portal || IsVerified == false;
			}
		}

		public bool ChangePasswordEnabled
		{
			get
			{
				// Every type except Default, Portal included, gets false.
				return AccountType == AccountType.Default;
			}
		}

		public string Username
		{
			get 
			{
				// The stored name is returned only once the server marks it validated. Otherwise
				// the localized username_placeholder text is returned, which requires
				// ILocalization to be registered. The setter always stores the value.
				if (UsernameValidated)
				{
					return _username;
				}
				else
				{
					return Loca.Get("username_placeholder");
				}
			}
			set { _username = value; }
		}
	}
}
