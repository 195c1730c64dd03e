/*
 * Defines the remote calls of the "user" service and queues requests for them. Each call object
 * assigned in the constructor is bound to the endpoint name passed with it. Every Change or Delete
 * method follows the same three steps: create a message, fill it with arguments through the call
 * object, and queue it on the remote services. Nothing is returned to the caller. Replies arrive
 * later through the OnComplete and OnError events on the call objects, and SettingsManager
 * subscribes to some of them.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Settings.DataTransfer;
using GalsaNia.Quatatia.WebServices;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Settings
{
    public class SettingsService : BaseService
    {
        public readonly UpJsonCall<ChangeEmailResponse> changeEmail;
        public readonly UpJsonCall<object> changeEmailAlternative;

        public readonly UpJsonCall<bool> changePassword;
        public readonly UpJsonCall<object> changeUsername;

        public readonly UpJsonCall<bool> deleteAccount;

        public readonly UpJsonCall<object> changeAvatar;

        public readonly UpJsonCall<object> resendVerificationEmail;

        public readonly UpJsonCall<object> changeGraphicAnimationsDisabled;
        public readonly UpJsonCall<object> changeGraphicVisitorCap;
        
        public readonly UpJsonCall<object> changePopupNotificationFilter;

        public readonly UpJsonCall<bool> changeInvite;

		public readonly UpJsonCall<bool> changeFriendFeatureEnabled;

		public SettingsService(IRemoteServices remoting) : base(remoting, "user")
        {
            changeEmail = new UpJsonCall<ChangeEmailResponse>(this, "changeEmail");
            changePassword = new UpJsonCall<bool>(this, "changePassword");
            deleteAccount = new UpJsonCall<bool>(this, "deleteAccount");
            changeGraphicAnimationsDisabled = new UpJsonCall<object>(this, "changeGraphicAnimationsDisabled");
		    changeGraphicVisitorCap = new UpJsonCall<object>(this, "changeGraphicVisitorCap");
		    changePopupNotificationFilter = new UpJsonCall<object>(this, "changePopupNotificationFilter");
			changeAvatar = new UpJsonCall<object>(this, "changeAvatar");
            changeInvite = new UpJsonCall<bool>(this, "changeInvite");
			changeFriendFeatureEnabled = new UpJsonCall<bool>(this, "changeFriendFeatureEnabled");
        }

		public void ChangeEmail(string newMail, string password)
		{
			var message = RemoteServices.CreateMessage();
			// Arguments are added with the password first and the new address second.
			changeEmail.PrepareMessage(message, password, newMail);
			RemoteServices.QueueMessage(changeEmail, message);
		}

		public void ChangePassword(string oldPassword, string newPassword)
		{
			var message = RemoteServices.CreateMessage();
			changePassword.PrepareMessage(message, oldPassword, newPassword);
			RemoteServices.QueueMessage(changePassword, message);
		}

		public void DeleteAccount(string password)
		{
			var message = RemoteServices.CreateMessage();
			deleteAccount.PrepareMessage(message, password);
			RemoteServices.QueueMessage(deleteAccount, message);
		}

		public void ChangeAnimations(bool enabled)
		{
			var message = RemoteServices.CreateMessage();
			// The argument is inverted so the endpoint receives a disabled flag: enabled true
			// sends false.
			changeGraphicAnimationsDisabled.PrepareMessage(message, !enabled);
			RemoteServices.QueueMessage(changeGraphicAnimationsDisabled, message);
		}

        public void ChangeInvite(bool enabled)
        {
            var message = RemoteServices.CreateMessage();
            changeInvite.PrepareMessage(message, enabled);
            RemoteServices.QueueMessage(changeInvite, message);
        }

		public void ChangeVisitorCap(int capLevel)
		{
			var message = RemoteServices.CreateMessage();
			// The cap level is the integer value of the VisitorCap enum, as cast in
			// SettingsManager.SaveSettings.
			changeGraphicVisitorCap.PrepareMessage(message, capLevel);
			RemoteServices.QueueMessage(changeGraphicVisitorCap, message);
		}

		public void ChangePopupFilter(int filter)
		{
			var message = RemoteServices.CreateMessage();
			changePopupNotificationFilter.PrepareMessage(message, filter);
			RemoteServices.QueueMessage(changePopupNotificationFilter, message);
		}

		public void ChangeAvatar(int cardId)
		{
			var message = RemoteServices.CreateMessage();
			changeAvatar.PrepareMessage(message, cardId);
			RemoteServices.QueueMessage(changeAvatar, message);
		}

		public void ChangeFriendFeatureEnabled(bool enabled)
		{
			var message = RemoteServices.CreateMessage();
			changeFriendFeatureEnabled.PrepareMessage(message, enabled);
			RemoteServices.QueueMessage(changeFriendFeatureEnabled, message);
		}
    }
}
