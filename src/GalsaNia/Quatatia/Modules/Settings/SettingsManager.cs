/*
 * Wraps SettingsService for the rest of the game and turns its asynchronous replies into bus
 * messages. Requests go straight to the service. Replies for email, password, account deletion and
 * the friend feature arrive through OnComplete and OnError events, which InitializeSelf subscribes
 * and DeInitializeSelf removes. Successful replies update the shared Settings object or show a
 * success popup; failures show a localized error popup, and the OnError handlers also log the web
 * error. Settings has to be assigned before ChangeAvatar, a successful email reply or a successful
 * friend-feature reply, because each of these writes into it.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings.DataTransfer;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Settings
{
	public class SettingsManager : InitializableService, ISettingsManager
	{
		public ISettings Settings { get; set; }

		private readonly ILocalization _loca;
		private readonly SettingsService _service;

		public SettingsManager(SettingsService service, IMessageBus bus, ILocalization loca) : base(bus)
		{
			_service = service;
			_loca = loca;
		}

		public void ChangeEmail(string newMail, string password)
		{
			_service.ChangeEmail(newMail, password);
		}

		public void ChangePassword(string oldPassword, string newPassword)
		{
			_service.ChangePassword(oldPassword, newPassword);
		}

		public void DeleteAccount(string password)
		{
			_service.DeleteAccount(password);
		}

		public void ChangeFriendFeatureEnabled(bool value)
		{
			_service.ChangeFriendFeatureEnabled(value);
		}

		public void SaveSettings(ISettings settings)
		{
			// The passed object becomes the current settings, and four server calls are then
			// queued from its fields.
			Settings = settings;
			_service.ChangeVisitorCap((int)settings.VisitorCapLevel);
            // The service negates its argument again, so the value sent is AnimationsDisabled
            // itself: true here sends true.
            _service.ChangeAnimations(!settings.AnimationsDisabled);
            _service.ChangePopupFilter((int)settings.PopupNotificationFilterLevel);
            _service.ChangeInvite(settings.AllowFriendRequests);
			// Published right after queueing, without waiting for any server reply.
			_bus.Publish(new SettingsChangedMessage(this, Settings));
		}

		public void ChangeAvatar(int cardId)
		{
			_service.ChangeAvatar(cardId);
			// The local id is set as soon as the call is queued; this class attaches no reply
			// handler to the avatar call.
			Settings.AvatarId = cardId;
		}

		protected override void DeInitializeSelf()
		{
			// Removes the same eight handlers that InitializeSelf adds.
			_service.changeEmail.OnComplete -= changeEmail_OnComplete;
			_service.changeEmail.OnError -= changeEmail_OnError;

			_service.changePassword.OnComplete -= changePassword_OnComplete;
			_service.changePassword.OnError -= changePassword_OnError;

		    _service.deleteAccount.OnComplete -= deleteAccount_OnComplete;
		    _service.deleteAccount.OnError -= deleteAccount_OnError;

			_service.changeFriendFeatureEnabled.OnComplete -= changeFriendFeatureEnabled_OnComplete;
			_service.changeFriendFeatureEnabled.OnError -= changeFriendFeatureEnabled_OnError;
        }

		protected override void InitializeSelf()
		{
			_service.changeEmail.OnComplete += changeEmail_OnComplete;
			_service.changeEmail.OnError += changeEmail_OnError;

			_service.changePassword.OnComplete += changePassword_OnComplete;
			_service.changePassword.OnError += changePassword_OnError;

			_service.deleteAccount.OnComplete += deleteAccount_OnComplete;
			_service.deleteAccount.OnError += deleteAccount_OnError;

			_service.changeFriendFeatureEnabled.OnComplete += changeFriendFeatureEnabled_OnComplete;
            _service.changeFriendFeatureEnabled.OnError += changeFriendFeatureEnabled_OnError;

            // Marks the service initialized only after every handler is attached.
            IsInitializedSelf = true;
		}

		private void changeEmail_OnComplete(ChangeEmailResponse response)
		{
			// Only a true result copies the returned address into Settings and notifies listeners;
			// a false result shows the failure popup.
			if (response.Result)
            {
				Settings.Email = response.Email;
                _bus.Publish(new SettingsChangedMessage(this, Settings));
            }
			else
			{
				_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, _loca.GetString("popup_change_email_fail"), _loca.GetString("popup_change_email_title")));
			}
		}

		private void changePassword_OnComplete(bool success)
		{
			if (success)
			{
				_bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, _loca.GetString("popup_change_password_success_text"), _loca.GetString("popup_change_password_success_title"), "success"));
			}
			else
			{
				_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, _loca.GetString("popup_change_password_fail"), _loca.GetString("popup_change_password_title")));
			}
		}

		private void deleteAccount_OnComplete(bool success)
		{
			if (success)
			{
				// The success popup's only button quits the application through OnDeleteConfirmed.
				_bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, _loca.GetString("popup_delete_account_success_text"), _loca.GetString("popup_delete_account_success_title"), "success", new[] { new NotificationButton(_loca.GetString("alert_button_ok"), OnDeleteConfirmed) }));
			}
			else
			{
				_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, _loca.GetString("popup_delete_account_fail")));
			}
		}

		private void changeFriendFeatureEnabled_OnComplete(bool success)
		{
			if (!success)
			{
				_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, _loca.GetString("popup_change_friend_feature_fail"), _loca.GetString("popup_change_friend_feature_success_title")));
			}

			// The local flag is flipped once for each successful reply.
			if (success)
				Settings.FriendFeatureEnabled = !Settings.FriendFeatureEnabled;
		}

		private void OnDeleteConfirmed(INotification not)
		{
			Application.Quit();
		}

		private void changeFriendFeatureEnabled_OnError(WebError error)
		{
			// Each error handler logs the web error's message at error level, then shows a
			// localized failure popup without a title argument.
			Logger.Log("[Settings]Change Password failed: " + error.message, LogLevel.Error);
			_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, _loca.GetString("popup_change_friend_feature_fail")));
		}

		private void changeEmail_OnError(WebError error)
		{
			Logger.Log("[Settings]Change Email failed: " + error.message, LogLevel.Error);
			_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, _loca.GetString("popup_change_email_fail")));
		}

		private void changePassword_OnError(WebError error)
		{
			Logger.Log("[Settings]Change Password failed: " + error.message, LogLevel.Error);
			_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, _loca.GetString("popup_change_password_fail")));
		}

		private void deleteAccount_OnError(WebError error)
		{
			Logger.Log("[Settings]Delete account failed: " + error.message, LogLevel.Error);
			_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, _loca.GetString("popup_delete_account_fail")));
        }
	}
}
