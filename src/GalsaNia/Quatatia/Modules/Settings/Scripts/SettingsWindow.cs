/*
 * Drives the account settings window: it fills labels from the user and settings, shows or hides
 * account buttons according to settings flags, and offers a swipe list of avatar cards. Each
 * account button publishes a popup message on the bus, and the popup's confirm callback hands the
 * entered values to the settings manager. The chosen avatar is kept locally while the window is
 * open. It is sent to the settings manager only in DeInit, and only when it differs from the id
 * read in Init. Saving game settings edits the shared settings object in place, and the
 * settings-changed message that follows comes back through the subscription made in Init and
 * refreshes the buttons.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.DataBinding;
using GalsaNia.Scripts.Layout;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Settings;
using UnityEngine;
using GalsaNia.Quatatia.User;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Settings.DataTransfer;
using GalsaNia.Quatatia.Modules.Trade;
namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
	public class SettingsWindow : BaseWindow
	{
		public UILabel UserId;
		public UILabel GameVersion;

		public UIButton ChangeEmail;
		public UIButton ChangePassword;

		public LayoutGroup LayoutGroup;

		public UIButton VerifyEmail;

		public SwipeListConfig SwipeListConfig;

		/// <summary>
		/// Feeds card data into the swipe list's AvatarViewModel components; it is created in
		/// OnAwake with UpdateCard and ResetCard as its fill and clear callbacks.
		/// </summary>
		private SwipeListContentProvider<AvatarViewModel, ICard> _pageContentProvider;

		private ISettingsManager _settingsManager;
		private ISettings _settings;

		private ILocalization _loca;
		private IUserManager _userManager;
		private IUser _user;
		private ICardManager _cards;

		/// <summary>
		/// Avatar card id picked in this window; _oldAvatarId keeps the id read in Init so DeInit
		/// can tell whether the pick changed.
		/// </summary>
		private int _selectedAvatarId;
		private int _oldAvatarId;

		public override void OnAwake()
		{
			base.OnAwake();
			// The provider is created only once, but LoadAvatars below runs on every awake and
			// reloads the card list each time.
			if (_pageContentProvider == null)
			{
				_pageContentProvider = new SwipeListContentProvider<AvatarViewModel, ICard>(SwipeListConfig)
				{
					UpdateDelegate = UpdateCard,
					ResetDelegate = ResetCard
				};
			}

			LoadAvatars();
		}

		protected override void Init()
		{
			base.Init();

			_settings = _settingsManager.Settings;
			_user = _userManager.User;

			// Registered for cleanup with the window; from here on RefreshSettings reruns on every
			// settings-changed message, including the one SaveSettings publishes after the game
			// settings popup is saved.
			AddSubscribtionForCleanup(_bus.Subscribe<SettingsChangedMessage>(OnSettingsChanged));

			if (UserId != null)
			{
				// The localized string gets its placeholder from the key-value array: "userID"
				// maps to the user id turned into a string.
				UserId.text = _loca.GetString("settings_user_id", new[]
				{
				    "userID", _user.Id + string.Empty
				});
			}

			if (GameVersion != null)
			{
				GameVersion.text = _loca.GetString("settings_game_version", new[]
				{
				    "version", Bootstrap.GameVersion.ToString()
				});
			}

			// Both ids start equal, so closing the window without picking another avatar sends
			// nothing to the server.
			_oldAvatarId = _settings.AvatarId;
			_selectedAvatarId = _oldAvatarId;

			RefreshSettings();
			StartCoroutine(SelectAvatar());
		}

		private IEnumerator SelectAvatar()
		{
			// Waits until the end of the frame before reading the list's components, then marks
			// the current avatar on each of them.
			yield return new WaitForEndOfFrame();
			foreach (var avatar in _pageContentProvider.GetComponents())
			{
				avatar.CurrentAvatarId = _selectedAvatarId;
			}
			// An id of zero or below skips the jump; otherwise the list scrolls to the first item
			// for which FindData returns true.
			if (_selectedAvatarId > 0)
			{
				_pageContentProvider.JumpToItem(FindData);
			}
		}

		protected override void DeInit()
		{
			base.DeInit();

			// Example: the window opens with avatar 5, the user taps card 9, and the window
			// closes; 5 differs from 9, so ChangeAvatar(9) is queued and the manager's AvatarId
			// becomes 9.
			if (_oldAvatarId != _selectedAvatarId)
			{
				_settingsManager.ChangeAvatar(_selectedAvatarId);
			}
		}

		private void LoadAvatars()
		{
			var avatars = _cards.GetCards();

			var animals = new List<ICard>();

			// Only cards that are both in the shop and of type Animal become avatar choices, in
			// the order GetCards returns them.
			foreach (var card in avatars)
			{
				if (card.in_shop && card.type == CardType.Animal)
				{
					animals.Add(card);
				}
			}
			// The data goes into the provider first, and then the provider is registered with the
			// list config.
			_pageContentProvider.UpdateData(animals);
			SwipeListConfig.UpdateDataProvider(_pageContentProvider);
		}

		public bool FindData(ICard data)
		{
			return data.Id == _selectedAvatarId;
		}

		private void UpdateCard(AvatarViewModel vm, ICard data, int index)
		{
			vm.Card = data;
		}

		private void ResetCard(AvatarViewModel vm, int index)
		{
			vm.Card = null;
		}

		protected override void registerServices()
		{
			base.registerServices();
			// Init and LoadAvatars read these fields, so this registration has to have run before
			// either of them.
			_settingsManager = _serviceLocator.GetService<ISettingsManager>();
			_userManager = _serviceLocator.GetService<IUserManager>();
			_loca = _serviceLocator.GetService<ILocalization>();
			_cards = _serviceLocator.GetService<ICardManager>();
		}

		public void OnChangeEmail()
		{
			// The cancel button has no callback, so cancelling only closes the popup; the change
			// button passes the popup to OnChangeEmailClosed.
			_bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(ChangeEmailNotification),
			    new[]
			    {
			        new NotificationButton(Loca.Get("alert_button_change"), OnChangeEmailClosed),
			        new NotificationButton(_loca.GetString("alert_button_cancel"), null)
			    },
			    new StandardNotificationData
			    {
			        Title = Loca.Get("popup_change_email_title")
			    })));
		}

		public void OnChangePassword()
		{
			_bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(ChangePasswordNotification),
			    new[]
			    {
			        new NotificationButton(Loca.Get("alert_button_change"), OnChangePasswordClosed),
			        new NotificationButton(_loca.GetString("alert_button_cancel"), null)
			    },
			    new StandardNotificationData
			    {
			        Title = Loca.Get("popup_change_password_title")
			    })));
		}

		public void OnDeleteAccount()
		{
			_bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(DeleteAccountNotification),
			    new[]
			    {
			        new NotificationButton(Loca.Get("alert_button_delete"), OnDeleteAccountClosed),
			        new NotificationButton(_loca.GetString("alert_button_cancel"), null)
			    },
			    new StandardNotificationData
			    {
			        Title = Loca.Get("popup_delete_account_title")
			    })));
		}

		public void OnResendVerificationEmail()
		{

		}

		public void OnGameSettingsClicked()
		{
			// The popup receives the live settings object held by this window, and Save routes to
			// OnSaveSettings.
			_bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(GameSettingsNotification),
			    new[]
			    {
			        new NotificationButton(Loca.Get("alert_button_save"), OnSaveSettings),
			        new NotificationButton(_loca.GetString("alert_button_cancel"), null)
			    },
			    new GameSettingsNotificationData
			    {
			        Title = Loca.Get("game_settings_title"),
			        Settings = _settings
			    })));
		}

		public void OnAvatarSelected(GameObject go)
		{
			var data = go.GetComponent<Binder>().GetViewModel();

			var card = data as AvatarViewModel;

			// A slot whose card was reset to null keeps the previous selection, but every
			// component is still told the current id.
			if(card.Card != null)
			{
				_selectedAvatarId = card.Card.Id;
            }

			foreach (var avatar in _pageContentProvider.GetComponents())
			{
				avatar.CurrentAvatarId = _selectedAvatarId;
			}
		}

		private void RefreshSettings()
		{
			if (ChangePassword != null)
			{
				ChangePassword.gameObject.SetActive(_settings.ChangePasswordEnabled);
			}

			if (ChangeEmail != null)
			{
				ChangeEmail.gameObject.SetActive(_settings.ChangeEmailEnabled);
			}

			if (VerifyEmail != null)
			{
				// The verify button shows only while the account is not verified.
				VerifyEmail.gameObject.SetActive(!_settings.IsVerified);
			}

			// Asks the layout group to reposition, since the buttons above may have been shown or
			// hidden.
			LayoutGroup.repositionNow = true;
		}

		private void OnSaveSettings(INotification not)
		{
			var gameSettings = not as GameSettingsNotification;

			// The three visitor toggles are checked in the order None, Medium, High; if more than
			// one reads true the last one wins, so Medium and High both on yields High.
			if (gameSettings.VisitorsNone.value && _settings.VisitorCapLevel != VisitorCap.None)
			{
				_settings.VisitorCapLevel = VisitorCap.None;
			}

			if (gameSettings.VisitorsMedium.value && _settings.VisitorCapLevel != VisitorCap.Medium)
			{
				_settings.VisitorCapLevel = VisitorCap.Medium;
			}

			if (gameSettings.VisitorsHigh.value && _settings.VisitorCapLevel != VisitorCap.High)
			{
				_settings.VisitorCapLevel = VisitorCap.High;
			}

			// Music and sound are stored as 1 or 0 under these keys; SetMusic and SetSound then
			// read them back to mute the background music and set SoundEnabled.
			PlayerPrefs.SetFloat("mfzm_music", gameSettings.Music.value ? 1f : 0f);
			PlayerPrefs.SetFloat("mfzm_sound", gameSettings.Effects.value ? 1f : 0f);

			Sound.SoundManager.SetMusic();
			Sound.SoundManager.SetSound();

			// BlockMiniquests on becomes filter value 1, off becomes 0.
			_settings.PopupNotificationFilterLevel = (NotificationFilter)(gameSettings.BlockMiniquests.value ? 1 : 0);

			_settings.AllowFriendRequests = !gameSettings.BlockInvites.value;

			// Saving queues the server calls and publishes the settings-changed message, which
			// refreshes this window's buttons.
			_settingsManager.SaveSettings(_settings);
		}

		private void OnSettingsChanged(SettingsChangedMessage msg)
		{
			RefreshSettings();
		}

		private void OnChangeEmailClosed(INotification not)
		{
			var emailChange = not as ChangeEmailNotification;
			_settingsManager.ChangeEmail(emailChange.Email.value, emailChange.Password.value);
		}

		private void OnChangePasswordClosed(INotification not)
		{
			var passwordChange = not as ChangePasswordNotification;
			_settingsManager.ChangePassword(passwordChange.OldPassword.value, passwordChange.NewPassword.value);
		}

		private void OnDeleteAccountClosed(INotification not)
		{
			var deleteAccount = not as DeleteAccountNotification;
			_settingsManager.DeleteAccount(deleteAccount.Password.value);
		}
	}
}
