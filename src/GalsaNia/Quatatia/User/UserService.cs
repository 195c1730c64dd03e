/*
 * Wraps the server's "user" service: each field is a typed remote call bound to a server method
 * name, and each public method creates a message, lets that call prepare it with the arguments and
 * queues it on the remote services. No method here waits for or returns a result. Replies come
 * back through each call's OnComplete and OnError events, which other classes such as UserManager
 * subscribe to before requests go out.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Rewards.DataTransfer;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User.DataTransfer;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.User
{
    public class UserService : BaseService
    {
        /// <summary>
        /// The type argument is what each reply is decoded into; int? lets a login result code be
        /// null, which UserManager logs as an unknown error.
        /// </summary>
        public readonly UpJsonCall<int?> loginAction;
        public readonly UpJsonCall<int?> validateLogin;
        /// <summary>
        /// A plain bool reply, republished by UserManager as GameVersionValidatedMessage.
        /// </summary>
        public readonly UpJsonCall<bool> validateVersion;
        public readonly UpJsonCall<Balance> getBalance;
        public readonly UpJsonCall<GetAccountSettingsResponse> getAccountSettings;
        public readonly UpJsonCall<GetLevelInfoResponse> getLevelInfo;
        public readonly UpJsonCall<GetLevelUnlockRewardsResponse> getLevelUnlockRewards;
        /// <summary>
        /// getStatistics decodes to a map from name to float value, while getStatistic returns one
        /// GetStatisticResponse.
        /// </summary>
        public readonly UpJsonCall<Dictionary<string, float>> getStatistics;
        public readonly UpJsonCall<GetStatisticResponse> getStatistic;
        public readonly UpJsonCall<List<AnimalAction>> getAnimalActions;
        public readonly UpJsonCall<GetNotificationsResponse> getNotifications;
        public readonly UpJsonCall<int> setNotificationFetched;
        public readonly UpJsonCall<ChangeUserNameResponse> changeUserName;
		public readonly UpJsonCall<List<VOPaymentConfig>>getPaymentConfig;
		public readonly UpJsonCall<VOBonusAction> getPaymentOnceConfig;


        /// <summary>
        /// The base constructor receives the service name; each call is created once here and
        /// reused for every request, so handlers attached to its events stay attached across
        /// requests.
        /// </summary>
        public UserService(IRemoteServices remoting)
            : base(remoting, "user")
        {
            loginAction = new UpJsonCall<int?>(this, "loginAction");
            validateLogin = new UpJsonCall<int?>(this, "validateLogin");
            validateVersion = new UpJsonCall<bool>(this, "validateVersion");
            getBalance = new UpJsonCall<Balance>(this, "getBalance");
            getAccountSettings = new UpJsonCall<GetAccountSettingsResponse>(this, "getAccountSettings");
            getLevelInfo = new UpJsonCall<GetLevelInfoResponse>(this, "getLevelInfo");
			getLevelUnlockRewards = new UpJsonCall<GetLevelUnlockRewardsResponse>(this, "getLevelUnlockRewards");
            getNotifications = new UpJsonCall<GetNotificationsResponse>(this, "getNotifications");
            setNotificationFetched = new UpJsonCall<int>(this, "setNotificationFetched");
            getStatistics = new UpJsonCall<Dictionary<string, float>>(this, "getStatistics");
            getStatistic = new UpJsonCall<GetStatisticResponse>(this, "getStatistic");
            getAnimalActions = new UpJsonCall<List<AnimalAction>>(this, "getAnimalActions");
            changeUserName = new UpJsonCall<ChangeUserNameResponse>(this, "changeUserName");
			getPaymentConfig = new UpJsonCall<List<VOPaymentConfig>>(this, "getPamyentConfig");
			getPaymentOnceConfig = new UpJsonCall<VOBonusAction>(this, "getPamyentOnceConfig");
        }

        /// <summary>
        /// Every request method follows these three steps: create a fresh message, have the call
        /// prepare it with the arguments, then queue the pair; the reply later fires loginAction's
        /// events instead of returning here.
        /// </summary>
        public void LoginAction(string uniqueIdentifier, string language)
        {
            var msg = RemoteServices.CreateMessage();
            loginAction.PrepareMessage(msg, uniqueIdentifier, language );
            RemoteServices.QueueMessage(loginAction, msg);
        }

        /// <summary>
        /// The reply comes through validateLogin, whose result codes UserManager reads the same way
        /// as loginAction's.
        /// </summary>
        public void ValidateLogin(string username, string password)
        {
            var msg = RemoteServices.CreateMessage();
            validateLogin.PrepareMessage(msg, username, password);
            RemoteServices.QueueMessage(validateLogin, msg);
        }

        /// <summary>
        /// Receives the already hashed version text from UserManager.ValidateVersion, not a raw
        /// version.
        /// </summary>
        public void ValidateVersion(string version)
        {
            var msg = RemoteServices.CreateMessage();
            validateVersion.PrepareMessage(msg, version);
            RemoteServices.QueueMessage(validateVersion, msg);
        }

        public void GetBalance()
        {
            var msg = RemoteServices.CreateMessage();
            getBalance.PrepareMessage(msg);
            RemoteServices.QueueMessage(getBalance, msg);
        }

        public void GetAccountSettings()
        {
            var msg = RemoteServices.CreateMessage();
            getAccountSettings.PrepareMessage(msg);
            RemoteServices.QueueMessage(getAccountSettings, msg);
        }

        /// <summary>
        /// Used by UserManager.RefreshLevel after account settings arrive; each reply updates the
        /// shared level and the first one finishes login.
        /// </summary>
        public void GetLevelInfo()
        {
            var msg = RemoteServices.CreateMessage();
            getLevelInfo.PrepareMessage(msg);
            RemoteServices.QueueMessage(getLevelInfo, msg);
        }
        public void GetLevelUnlockRewards()
		{
			var msg = RemoteServices.CreateMessage();
            getLevelUnlockRewards.PrepareMessage(msg);
            RemoteServices.QueueMessage(getLevelUnlockRewards, msg);
        }
        public void GetNotifications()
        {
            var msg = RemoteServices.CreateMessage();
            getNotifications.PrepareMessage(msg);
            RemoteServices.QueueMessage(getNotifications, msg);
        }

        /// <summary>
        /// Sends the notification id followed by the extra parameter dictionary; the reply is
        /// decoded as an int.
        /// </summary>
        public void SetNotificationFetched(int id, Dictionary<string, object> param)
        {
            var msg = RemoteServices.CreateMessage();
            setNotificationFetched.PrepareMessage(msg, id, param);
            RemoteServices.QueueMessage(setNotificationFetched, msg);
        }

        public void GetStatistics()
        {
            var msg = RemoteServices.CreateMessage();
            getStatistics.PrepareMessage(msg);
            RemoteServices.QueueMessage(getStatistics, msg);
        }

        public void GetAnimalActions()
        {
            var msg = RemoteServices.CreateMessage();
            getAnimalActions.PrepareMessage(msg);
            RemoteServices.QueueMessage(getAnimalActions, msg);
        }

        /// <summary>
        /// An empty string is sent as the first argument ahead of the statistic name, so the remote
        /// method receives two arguments.
        /// </summary>
        public void GetStatistic(string statName)
        {
            var msg = RemoteServices.CreateMessage();
            getStatistic.PrepareMessage(msg, string.Empty, statName);
            RemoteServices.QueueMessage(getStatistic, msg);
        }

        /// <summary>
        /// Only sends the request; UserManager has already set its friend and validation flags and
        /// resets them from the reply or error.
        /// </summary>
        public void ChangeUserName(string newName)
        {
            var msg = RemoteServices.CreateMessage();
            changeUserName.PrepareMessage(msg, newName);
            RemoteServices.QueueMessage(changeUserName, msg);
        }

	    
		public void GetPaymentConfig()
	    {
			var msg =  RemoteServices.CreateMessage();
			getPaymentConfig.PrepareMessage(msg);
			RemoteServices.QueueMessage(getPaymentConfig, msg);
        }

		/// <summary>
		/// UserManager queues this on every simulation tick, so requests overlap whenever replies
		/// take longer than a tick.
		/// </summary>
		public void GetPaymentOnceConfig()
	    {
			var msg = RemoteServices.CreateMessage();
			getPaymentOnceConfig.PrepareMessage(msg);
			RemoteServices.QueueMessage(getPaymentOnceConfig, msg);
	    }
    }
}
