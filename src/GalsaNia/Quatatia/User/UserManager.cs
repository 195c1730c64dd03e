/*
 * Drives the signed-in user's session on top of UserService. Login or ValidateLogin queues a login
 * call, and a success reply requests account settings. Those settings become the current user and
 * the settings object and trigger a level fetch, and the first level reply publishes a
 * UserMessage. Experience arriving on the message bus updates the one UserLevel instance in place
 * and publishes XpChanged, plus LevelUp when the payload says so. Each simulation tick queues a
 * request for the payment once-config, and each reply goes to the premium widget.
 */
using GalsaNia.Core.WebServices;
using System;
using System.Security.Cryptography;
using System.Text;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User.DataTransfer;
using GalsaNia.Quatatia.User.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.User
{
    public class UserManager : IUserManager, IUserLevelProvider
    {
        /// <summary>
        /// Appended to the version text before hashing in ValidateVersion, so changing it changes
        /// every digest sent to the server.
        /// </summary>
        private const string GAME_VERSION_SALT = "GAME_VERSION_SALT_PLACEHOLDER";

        #region Login Constants

        /// <summary>
        /// Result codes of the loginAction and validateLogin calls; only SUCCESS leads on to
        /// fetching account settings, and getLoginMessage turns the rest into log text, with
        /// FAILURE_UNCATEGORIZED having no case of its own and so falling to the generic message.
        /// </summary>
        private const int FAILURE = 0;
        private const int FAILURE_IDENTITY_NOT_FOUND = -1;
        private const int FAILURE_IDENTITY_AMBIGUOUS = -2;
        private const int FAILURE_CREDENTIAL_INVALID = -3;
        private const int FAILURE_UNCATEGORIZED = -4;
        private const int SUCCESS = 1;

        #endregion

        /// <summary>
        /// Set when the first level reply after login has been handled, so UserMessage goes out
        /// once per session; OnDeInitializeApp clears it so the next login publishes it again.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Created once in the constructor and afterwards only changed through Update, so anyone
        /// holding the Level reference sees new values without reading the property again.
        /// </summary>
        private UserLevel _level;
        private readonly IMessageBus _messageBus;
        private readonly ISettingsManager _settingsManager;
        /// <summary>
        /// Null until getAccountSettings replies; the User property and a successful rename reply
        /// both depend on it having been set.
        /// </summary>
        private IUser _user;
        private readonly UserService _userService;

        /// <summary>
        /// All wiring happens here: bus subscriptions for XP, deinitialization and simulation
        /// ticks, plus completion and error handlers on the UserService calls this class uses; the
        /// rename call gets its own error handler so it can reset the settings flags.
        /// </summary>
        public UserManager(UserService userService, IMessageBus messageBus, ISettingsManager settingsManager)
        {
            _messageBus = messageBus;
            _messageBus.Subscribe<XpReceivedMessage>(onXpReceived);
            _messageBus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeApp);
            _userService = userService;
            _userService.loginAction.OnComplete += logionAction_OnComplete;
            _userService.loginAction.OnError += onError;
            _userService.validateVersion.OnComplete += validateVersion_OnComplete;
            _userService.validateVersion.OnError += onError;
            _userService.validateLogin.OnComplete += validateLogin_OnComplete;
            _userService.validateLogin.OnError += onError;
            _userService.getAccountSettings.OnComplete += getAccountSettings_OnComplete;
            _userService.getAccountSettings.OnError += onError;
            _userService.getLevelInfo.OnComplete += getLevelInfo_OnComplete;
            _userService.getLevelInfo.OnError += onError;
            _userService.changeUserName.OnComplete += changeUserName_OnComplete;
            _userService.changeUserName.OnError += changeUserName_OnError;
            _userService.getPaymentOnceConfig.OnComplete += GetPaymentOnceConfig_onComplete;

            _settingsManager = settingsManager;
            _messageBus.Subscribe<SimTickMessage>(OnSimulationTick);
            _level = new UserLevel();
            _initialized = false;
        }

        public ILevel Level
        {
            get { return _level; }
        }

        public IUser User
        {
            get { return _user; }
        }

        /// <summary>
        /// Runs on every simulation tick, so each tick queues one more payment configuration
        /// request.
        /// </summary>
        void OnSimulationTick(SimTickMessage obj)
        {
            GetPaymentBonusAction();
        }

	    public void GetPaymentBonusAction()
	    {
			_userService.GetPaymentOnceConfig();
	    }

		/// <summary>
		/// Each reply, one per tick request, is handed unchanged to the premium widget singleton.
		/// </summary>
		public void GetPaymentOnceConfig_onComplete(VOBonusAction data)
	    {
			FirstPremiumWidget.Instance.SetupPaymentAction(data);
	    }

        /// <summary>
        /// Characters outside ASCII are encoded as '?' before hashing; the 16-byte digest becomes
        /// 32 lowercase hex characters, for example "abc" gives "900150983cd24fb0d6963f7d28e17f72".
        /// </summary>
        public static string GetMd5Sum(string str)
        {
            // First we need to convert the string into bytes, which
            // means using a text encoder.
            Encoding enc = Encoding.ASCII;

            // Create a buffer large enough to hold the string
            byte[] buffer = enc.GetBytes(str);

            // Now that we have a byte array we can ask the CSP to hash it
            MD5 md5 = MD5.Create();
            byte[] hash = md5.ComputeHash(buffer);

            // Build the final string by converting each byte
            // into hex and appending it to a StringBuilder
            string sb = BitConverter.ToString(hash).Replace("-","");

            // And return it
            return sb.ToLower();
        }

        /// <summary>
        /// Both flags read true from this call on, while the request is still in flight;
        /// changeUserName_OnComplete or changeUserName_OnError sets them back to false if the
        /// rename is refused or fails.
        /// </summary>
        public void ChangeUserName(string newName)
        {
            _userService.ChangeUserName(newName);
            _settingsManager.Settings.FriendFeatureEnabled = true;
            _settingsManager.Settings.UsernameValidated = true;
        }

        /// <summary>
        /// Keeps the level number from before the update so LevelUp can report both; XpChanged is
        /// always published first inside UpdateLevel, and LevelUp follows only when the payload's
        /// LevelUp flag is set.
        /// </summary>
        public void GrantedXp(ReceivedXp xp)
        {
            var oldLevel = _level.Level;
            UpdateLevel(xp);
            if (xp.LevelUp)
            {
                Logger.Log("[User]LevelUp!");
                _messageBus.Publish(new LevelUp(this, oldLevel, _level, xp.Rewards, xp.NewStoryTasks));
            }
        }

        /// <summary>
        /// In the editor a non-blank deviceId is trimmed and sent with a fixed language; otherwise,
        /// or when deviceId is empty or whitespace, the salted and hashed device identifier and the
        /// system language name are sent. In the editor a null deviceId throws from Trim.
        /// </summary>
        public void Login(string deviceId = "")
        {
            if (Application.isEditor && deviceId.Trim() != string.Empty)
            {
                _userService.LoginAction(deviceId.Trim(), "German");
            }
            else
                _userService.LoginAction(GetUniqueDeviceIdentifier(hash: true, salt: "DEVICE_ID_SALT_PLACEHOLDER"), Application.systemLanguage.ToString()); 
            
        }

        /// <summary>
        /// Only queues the request; the level is applied when getLevelInfo_OnComplete runs.
        /// </summary>
        public void RefreshLevel()
        {
            _userService.GetLevelInfo();
        }

        public void ValidateLogin(string username, string password)
        {
            _userService.ValidateLogin(username, password);
        }

        /// <summary>
        /// The Version is concatenated as text, for example "1.2.3", with the salt and hashed, so
        /// the server receives a 32-character digest instead of the version; the bool reply is
        /// republished as GameVersionValidatedMessage.
        /// </summary>
        public void ValidateVersion(Version gameVersion)
        {
            _userService.ValidateVersion(GetMd5Sum(gameVersion + GAME_VERSION_SALT));
        }

        private void changeUserName_OnComplete(ChangeUserNameResponse response)
        {
            // On failure _user keeps its old name; the message is published in both cases with the
            // full response, so listeners check Success themselves.
            if(response.Success)
                _user.Username = response.Username;
            else
            {
                _settingsManager.Settings.FriendFeatureEnabled = false;
                _settingsManager.Settings.UsernameValidated = false;
            }
            _messageBus.Publish(new UserNameChangedMessage(this, response));
        }

        /// <summary>
        /// Attached in the constructor; resets the flags on a change error, then passes it to onError.
        /// </summary>
        private void changeUserName_OnError(WebError error)
        {
            _settingsManager.Settings.FriendFeatureEnabled = false;
            _settingsManager.Settings.UsernameValidated = false;
            onError(error);
        }

        /// <summary>
        /// The same response object becomes both the current user and the current settings. The
        /// level fetch is queued before SettingsChangedMessage goes out, so listeners see settings
        /// first and UserMessage only once the level reply arrives.
        /// </summary>
        private void getAccountSettings_OnComplete(GetAccountSettingsResponse response)
        {
            _user = response;
            _settingsManager.Settings = response;
            RefreshLevel();
            _messageBus.Publish(new SettingsChangedMessage(this, response));

            // Follows the role from each settings reply, so a reply with a non-admin role turns
            // debug access off again.
            Bootstrap.DebugAccess = _user.Role == UserRole.Admin;

			// Runs on every settings reply, not only the first, and passes the account id from
			// this reply.
			PaymentController.Instance.Setup(82, "de", 1, response.Id, true);
        }

        private void getLevelInfo_OnComplete(GetLevelInfoResponse response)
        {
            // The level is applied and XpChanged published on every reply; only the first reply
            // after login or deinitialization also announces the user.
            UpdateLevel(response);
            if (!_initialized)
            {
                _initialized = true;
                _messageBus.Publish(new UserMessage(this));
                // realtimeSinceStartup is in seconds, so this logs how long the app took from
                // start to a finished login.
                Logger.Log("Login time: " + Time.realtimeSinceStartup);
            }
        }

        /// <summary>
        /// Codes 0, -1, -2 and -3 each get their own message; null, -4 and any other value get the
        /// generic one. SUCCESS never reaches here because both callers branch on it first.
        /// </summary>
        private string getLoginMessage(int? response)
        {
            if (response != null)
            {
                switch (response.Value)
                {
                    case FAILURE:
                        return "Login: Fehler beim Login";
                    case FAILURE_IDENTITY_NOT_FOUND:
                        return "Login: User nicht gefunden";
                    case FAILURE_IDENTITY_AMBIGUOUS:
                        return "Login: User nicht eindeutig";
                    case FAILURE_CREDENTIAL_INVALID:
                        return "Login: Falscher Username oder Passwort";
                }
            }
            return "Login: Unbekannter Fehler";
        }

        /// <summary>
        /// Builds deviceUniqueIdentifier plus salt and, when hash is set, replaces it with its
        /// SHA-512 digest as 128 uppercase hex characters without dashes. The first value computed
        /// is stored under a fixed preference key and later calls return the stored value, so a new
        /// salt or hash flag has no effect on a device that already stored one.
        /// </summary>
        string GetUniqueDeviceIdentifier(bool hash = false, string salt = "")
        {
            string identifier = SystemInfo.deviceUniqueIdentifier + salt;
            if (hash)
            {
                identifier = BitConverter.ToString(new SHA512Managed().ComputeHash(Encoding.ASCII.GetBytes(identifier))).Replace("-", String.Empty);
            }

		    // If PlayerPrefs throws, the exception is dropped and the freshly computed identifier
		    // is returned without being stored.
		    try
		    {
				if (PlayerPrefs.HasKey("MFZMobile_SSID"))
				{
					identifier = PlayerPrefs.GetString("MFZMobile_SSID");
				}
				else
				{
					PlayerPrefs.SetString("MFZMobile_SSID", identifier);
				}
		    }
		    catch (Exception)
		    {
		    }

			return identifier;


        }

        private void logionAction_OnComplete(int? response)
        {
            // A null response compares unequal to SUCCESS, so it is logged as an unknown error.
            if (response == SUCCESS)
            {
                Logger.Log("Du bist jetzt eingeloggt!");
				_userService.GetAccountSettings();
			}
            else
            {
                Logger.Log(getLoginMessage(response));
            }
        }

        /// <summary>
        /// Only the flag is reset; _user and _level keep their values until the next login replaces
        /// them.
        /// </summary>
        private void OnDeInitializeApp(DeInitializeApplicationMessage message)
        {
            _initialized = false;
        }

        private void onError(WebError error)
        {
        }

        private void onXpReceived(XpReceivedMessage message)
        {
            GrantedXp(message.ReceivedXp);
        }

        /// <summary>
        /// Reads the old XP before Update changes _level in place; the event carries the old value,
        /// the incoming value and the shared level object.
        /// </summary>
        private void UpdateLevel(ILevel level)
        {
            var oldXp = _level.Xp;
            _level.Update(level);
            _messageBus.Publish(new XpChanged(this, oldXp, level.Xp, _level));
        }

        /// <summary>
        /// Handles a username and password login exactly as logionAction_OnComplete handles a
        /// device login, so both paths continue into the same account settings flow.
        /// </summary>
        private void validateLogin_OnComplete(int? response)
        {
            if (response == SUCCESS)
            {
                Logger.Log("Du bist jetzt eingeloggt!");
                _userService.GetAccountSettings();
			}
            else
            {
                Logger.Log(getLoginMessage(response));
            }
        }

        private void validateVersion_OnComplete(bool response)
        {
            _messageBus.Publish(new GameVersionValidatedMessage(this, response));
        }
    }
}
