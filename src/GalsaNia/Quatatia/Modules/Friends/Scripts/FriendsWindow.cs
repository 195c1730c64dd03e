/*
 * Runs the friends window: a paged swipe list of friend slots, a tab for ignored users, and a
 * right-hand area showing one of the messages, details or star-log panels. Services are fetched in
 * registerServices. Init subscribes to bus messages, requests fresh friends and stars, and resets
 * the panels. Each FriendsChangedMessage rebuilds the slot list, may append an empty slot, and
 * rebinds the details panel. Slot clicks switch panels through SetState. Removing a friend, the
 * complete-all-jobs purchase and name changes go through popups or payment requests, and their
 * results come back as bus messages that trigger another refresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galsania.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Friends.Payment;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
	public class FriendsWindow : BaseWindow
	{
		/// <summary>
		/// The right-hand panel in use; SetState activates exactly one panel, and GetState reads
		/// the choice back from which panels are active.
		/// </summary>
		private enum State
		{
			Messages, Details, StarLog
		}

		/// <summary>
		/// Whether the friends list or the ignored-users list is shown.
		/// </summary>
		private enum WindowState
		{
			Friends, Blocked
		}

		public FriendStars CollectedStars;
		public FriendDetails Details;
		public UIToggle FriendFeatureCheckbox;
		public UIWidget FriendsListView;
		public UIToggle FriendsTab;
		public UIToggle BlockedTab;
		public UIToggle FriendsTabToggle;
		public UIButton HandleAllFriends;
		public FriendIgnoreListView IgnoredUsers;
		public FriendMessages Messages;
		public FriendStarLog StarLog;
		public SwipeListConfig SwipeListConfig;


		/// <summary>
		/// Taken from the latest FriendsChangedMessage; it enables the handle-all button and
		/// becomes the purchase quantity.
		/// </summary>
		private int _handleAllFriendsCount;
		private SwipeListContentProvider<FriendViewModel, IFriend> _pageContentProvider;
		private ILocalization _loca;
		private IFriendsManager _manager;
		private int _maxBuddyAmount;
		private IPaymentManager _paymentManager;
		private FriendsPaymentService _paymentService;
		private ISettingsManager _settingsManager;
		private UserManager _userManager;

		public override void OnAwake()
		{
			base.OnAwake();

			// Created only once, so a repeated awake reuses the same provider and its slot
			// delegates.
			if (_pageContentProvider == null)
			{
				_pageContentProvider = new SwipeListContentProvider<FriendViewModel, IFriend>(SwipeListConfig)
				                       	{
				                       		UpdateDelegate = UpdateFriendSlot,
				                       		ResetDelegate = ResetFriendSlot
				                       	};
			}

			CollectedStars.Init();
		}

		public void OnCompleteAllJobs()
		{
			// The quantity comes from the last friends message and the price from the buy option.
			// Success arrives as a PaymentSuccessMessage, which OnCompleteAllJobsBought handles.
			var quantity = _handleAllFriendsCount;
			var price = _paymentManager.GetBuyOption("complete_all_friend_jobs");
			var bundleRequest = new CompleteAllFriendJobsRequest(quantity, price, _paymentService);

			_paymentManager.ExecuteRequest(bundleRequest);
		}

		public void OnEmptySlotClicked(GameObject go)
		{
			// Calls the manager's OpenFriendInvite by reflection on its runtime type with no
			// arguments; the clicked object is not used.
			_manager.GetType().GetMethod("OpenFriendInvite").Invoke(_manager, null);
		}

		public void OnFriendDetailsClose()
		{
			SetState(State.Messages);
		}

		public void OnRemoveClicked(GameObject go)
		{
			var viewModel = go.GetComponent<Binder>().GetViewModel();
			var friend = (FriendViewModel)viewModel;
			if (friend.Friend == null) return;

			string title = null;
			string message = null;

			// Only accepted friends and pending invites get a confirmation; any other state leaves
			// both strings null and shows no popup.
			if (friend.Friend.State == FriendState.Accepted)
			{
				title = _loca.GetString("friend_delete_friend_notification_title");
				message = _loca.GetString("friend_delete_friend_notification_text", new[] { "user", friend.Friend.Name.ReplaceHtmlChars() });
			}
			else if (friend.Friend.State == FriendState.New)
			{
				title = _loca.GetString("friend_delete_friend_invite_notification_title");
				message = _loca.GetString("friend_delete_friend_invite_notification_text", new[] { "user", friend.Friend.Name.ReplaceHtmlChars() });
			}

			if (title != null && message != null)
			{
				// Yes calls OnDeleteConfirmed, which reads the friend back from this notification
				// data. No has no callback.
				var notiConfig = new NotificationConfig(typeof(StandardNotification), new[] {
					new NotificationButton(_loca.GetString("alert_button_yes"), OnDeleteConfirmed),
					new NotificationButton(_loca.GetString("alert_button_no"), null) },
					new FriendNotificationData()
					{
						Title = title,
						Content = message,
						Friend = friend.Friend,
						Icon = "freundschaftkündigen"
					});
				_bus.Publish(new ShowPopupMessage(this, notiConfig));
			}
		}

		public void OnSlotClicked(GameObject go)
		{
			var viewModel = go.GetComponent<Binder>().GetViewModel();
			var friend = (FriendViewModel)viewModel;

			// The details panel is activated before its friend is assigned.
			SetState(State.Details);
			Details.Friend = friend.Friend;
		}

		public void OnStarClicked(GameObject go)
		{
			var viewModel = go.GetComponent<Binder>().GetViewModel();
			var friend = (FriendViewModel)viewModel;
			// If the star log is already open, its friend is swapped directly. Otherwise the panel
			// is opened and the friend is assigned at the end of the frame by
			// DelayedRefreshStarLog.
			if (GetState() == State.StarLog)
			{
				StarLog.Friend = friend.Friend;
				return;
			}
			SetState(State.StarLog);
			StartCoroutine(DelayedRefreshStarLog(friend.Friend));
		}

		public void OnStarLogClose()
		{
			SetState(State.Messages);
		}

		public void OnTabChanged()
		{
			if (FriendsTabToggle.value) { SetWindowState(WindowState.Friends); }
			else { SetWindowState(WindowState.Blocked); }
		}

		public void OnVisitFriend()
		{
			if (Details.Friend != null)
			{
				_manager.VisitFriend(Details.Friend);
				// The window closes once the visit has been started.
				OnCloseClicked();
			}
		}

		public void OnWriteMessageToDetailsFriend()
		{
			if (Details.Friend != null)
			{
				SetState(State.Messages);
				Messages.WriteMessageToFriend(Details.Friend.Name);
			}
		}

		public void ToggleFriendFeature()
		{
			_settingsManager.ChangeFriendFeatureEnabled(FriendFeatureCheckbox.value);
		}

		protected override void Init()
		{
			base.Init();

			// Registered for cleanup, so the subscriptions are released with the window.
			AddSubscribtionForCleanup(_bus.Subscribe<FriendsChangedMessage>(OnFriendsChanged));
			AddSubscribtionForCleanup(_bus.Subscribe<FriendRemovedMessage>(OnFriendRemoved));
			AddSubscribtionForCleanup(_bus.Subscribe<FriendInvitedMessage>(OnFriendInvited));
			AddSubscribtionForCleanup(_bus.Subscribe<FriendNoteChangedMessage>(OnFriendNoteChanged));
			AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<CompleteAllFriendJobsResponse>>(OnCompleteAllJobsBought));
			AddSubscribtionForCleanup(_bus.Subscribe<UserNameChangedMessage>(OnUserNameChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<StarsChangedMessage>(OnStarsChanged));


			// Both methods are invoked by reflection on the manager's runtime type; their results
			// arrive as FriendsChangedMessage and StarsChangedMessage.
			_manager.GetType().GetMethod("RefreshFriends").Invoke(_manager, new object[0]);
			_manager.GetType().GetMethod("RefreshStars").Invoke(_manager, new object[0]);

			// OnFriendsChanged compares the friend count with this value to decide whether to
			// append an empty slot.
			_maxBuddyAmount = (int)_serviceLocator.GetService<IGameConstants>().GetNumber("max_friend_amount");

			SetState(State.Messages);
			SetWindowState(WindowState.Friends);
			FriendsTab.value = true;

			// Prompts for a name while it is unvalidated. Submitting calls OnChangeNameSubmit, and
			// closing the prompt while the friend feature is disabled closes this window.
			if (!_settingsManager.Settings.UsernameValidated)
			{
				NotificationConfig notiConfig = new NotificationConfig(typeof(ChangeUserNameNotification), new[]{
					new NotificationButton(_loca.GetString("friend_invite_phase_1_further"),OnChangeNameSubmit)
				}, new StandardNotificationData()
				{
					Title = _loca.GetString("popup_change_name_title"),
					OnClose = OnChangeUserNotificationClosed,
					Content = _loca.GetString("popup_change_user_name_description")
				});

				_bus.Publish(new ShowPopupMessage(this, notiConfig));
			}
			FriendFeatureCheckbox.value = _settingsManager.Settings.FriendFeatureEnabled;
		}

		protected override void registerServices()
		{
			base.registerServices();

			_loca = _serviceLocator.GetService<ILocalization>();
			_manager = _serviceLocator.GetService<IFriendsManager>();
			_paymentManager = _serviceLocator.GetService<IPaymentManager>();
			_paymentService = _serviceLocator.GetService<FriendsPaymentService>();
			_userManager = _serviceLocator.GetService<IUserManager>() as UserManager;
			_settingsManager = _serviceLocator.GetService<ISettingsManager>();
		}

		private IEnumerator DelayedRefreshStarLog(IFriend friend)
		{
			yield return new WaitForEndOfFrame();
			StarLog.Friend = friend;
		}

		/// <summary>
		/// Reports Messages or StarLog only when that panel alone is active; any other combination,
		/// including no active panel, reports Details.
		/// </summary>
		private State GetState()
		{
			if (Messages.gameObject.activeSelf && !Details.gameObject.activeSelf && !StarLog.gameObject.activeSelf)
			{
				return State.Messages;
			}
			else if (!Messages.gameObject.activeSelf && !Details.gameObject.activeSelf && StarLog.gameObject.activeSelf)
			{
				return State.StarLog;
			}

			return State.Details;
		}

		private void OnChangeNameSubmit(INotification notification)
		{
			var notiWindow = notification as ChangeUserNameNotification;
			// Sends the text typed into the prompt; the server's answer arrives as a
			// UserNameChangedMessage.
			_userManager.ChangeUserName(notiWindow.InputLabel.text);
		}

		private void OnChangeUserNotificationClosed(INotification notification)
		{
			if (!_settingsManager.Settings.FriendFeatureEnabled)
				OnCloseClicked();
		}

		private void OnCompleteAllJobsBought(PaymentSuccessMessage<CompleteAllFriendJobsResponse> msg)
		{
			// Refreshes friends and stars after the purchase so the slots and star count pick up
			// the completed jobs.
			_manager.GetType().GetMethod("RefreshFriends").Invoke(_manager, new object[0]);
            _manager.GetType().GetMethod("RefreshStars").Invoke(_manager, new object[0]);
		}

		private void OnDeleteConfirmed(INotification notification)
		{
			_manager.RemoveFriend((notification.GetData() as FriendNotificationData).Friend.Id);
		}

		private void OnFriendInvited(FriendInvitedMessage msg)
		{
			_manager.RefreshFriends();
		}

		private void OnFriendNoteChanged(FriendNoteChangedMessage msg)
		{
			_manager.RefreshFriends();
		}

		private void OnFriendRemoved(FriendRemovedMessage msg)
		{
			_manager.RefreshFriends();
		}

		private void OnFriendsChanged(FriendsChangedMessage msg)
		{
			var data = msg.Friends;

			// Uses the sequence as a list when it already is one, so it is enumerated once.
			var dataList = data as IList<IFriend> ?? data.ToList();

			// Appends a trailing null entry when the count is a multiple of 8 and below the
			// maximum. With a maximum of 20, 8 friends give 9 entries and 0 friends give one null
			// entry; 10 friends, or 24 with a maximum of 24, stay unchanged.
			if ((dataList.Count() % 8 == 0 && dataList.Count() < _maxBuddyAmount))
			{
				var newData = new List<IFriend>();
				foreach (var friend in dataList) { newData.Add(friend); }
				newData.Add(null);
				RefreshFriendSlots(newData, msg.HandleAllFriendsCount);
			}
			else
			{
				RefreshFriendSlots(dataList, msg.HandleAllFriendsCount);
			}

			// Clears the toggled slot while messages are shown or no friend is in details. If no
			// slot is toggled, the early return also skips the details rebinding below.
			if (GetState() == State.Messages || Details.Friend == null)
			{
				var toggle = _pageContentProvider.GetComponents().FirstOrDefault(f => f.Toggle.value);
				if (toggle == null) return;
				toggle.Toggle.optionCanBeNone = true;
				toggle.Toggle.value = false;
			}

			if (Details.Friend != null)
			{
				// Rebinds details to the fresh object with the same Id, or to null if that friend
				// is no longer in the list.
				Details.Friend = msg.Friends.FirstOrDefault(f => f.Id == Details.Friend.Id);
			}
		}

        private void OnStarsChanged(StarsChangedMessage msg)
        {
            CollectedStars.Refresh(msg.Stars);
        }

		private void OnUserNameChanged(UserNameChangedMessage msg)
		{
			// "user_exists" and "same_name" reopen the name prompt with their own title and text;
			// any other state is shown as a success with the returned username.
			if (msg.Response.State == "user_exists")
			{
				var notiConfig = new NotificationConfig(typeof(ChangeUserNameNotification), new[]{
					new NotificationButton(_loca.GetString("friend_invite_phase_1_further"),OnChangeNameSubmit)
				}, new StandardNotificationData()
				{
					Title = _loca.GetString("popup_name_already_exists_title"),
					OnClose = OnChangeUserNotificationClosed,
					Content = _loca.GetString("popup_name_already_exists_description")
				});
				_bus.Publish(new ShowPopupMessage(this, notiConfig));
			}
			else if (msg.Response.State == "same_name")
			{
				var notiConfig = new NotificationConfig(typeof(ChangeUserNameNotification), new[]{
					new NotificationButton(_loca.GetString("friend_invite_phase_1_further"),OnChangeNameSubmit)
				}, new StandardNotificationData()
				{
					Title = _loca.GetString("popup_name_same_name_title"),
					OnClose = OnChangeUserNotificationClosed,
					Content = _loca.GetString("popup_name_same_name_description")
				});
				_bus.Publish(new ShowPopupMessage(this, notiConfig));
			}
			else
			{
				var notiConfig = new NotificationConfig(typeof(StandardNotification), new[]{
					new NotificationButton(Loca.Get("alert_button_ok"), null)}, new StandardNotificationData()
					{
						Title = Loca.Get("popup_name_changed_successful_title"),
						Content = Loca.Get("popup_name_changed_successful_content", "name", msg.Response.Username),
						Icon = "icon_hands"
					}

				);
				_bus.Publish(new ShowPopupMessage(this, notiConfig));
			}
			// Re-syncs the checkbox from settings after every name answer.
			FriendFeatureCheckbox.value = _settingsManager.Settings.FriendFeatureEnabled;
		}


		private void RefreshFriendSlots(IEnumerable<IFriend> friends, int handleAllCount)
		{
			_handleAllFriendsCount = handleAllCount;
			if (HandleAllFriends != null)
			{
				// Enabled only for a positive count: 0 disables the button.
				HandleAllFriends.isEnabled = _handleAllFriendsCount > 0;
			}
			// The provider is handed back to the config after the data update so the list redraws
			// with the new entries.
			_pageContentProvider.UpdateData(friends);
			SwipeListConfig.UpdateDataProvider(_pageContentProvider);
		}

		private void ResetFriendSlot(FriendViewModel vm, int index)
		{
			vm.Friend = null;
		}

		private void SetState(State state)
		{
			switch (state)
			{
				case State.Messages: Messages.gameObject.SetActive(true); Details.gameObject.SetActive(false); StarLog.gameObject.SetActive(false); break;
				case State.Details: Messages.gameObject.SetActive(false); Details.gameObject.SetActive(true); StarLog.gameObject.SetActive(false); break;
				case State.StarLog: Messages.gameObject.SetActive(false); Details.gameObject.SetActive(false); StarLog.gameObject.SetActive(true); break;
			}
		}

		private void SetWindowState(WindowState windowState)
		{
			switch (windowState)
			{
				case WindowState.Friends:
					FriendsListView.gameObject.SetActive(true);
					IgnoredUsers.gameObject.SetActive(false);
					break;
				case WindowState.Blocked:
					FriendsListView.gameObject.SetActive(false);
					IgnoredUsers.gameObject.SetActive(true);
					IgnoredUsers.Refresh();
					// The blocked tab also resets the right-hand area to the messages panel, as
					// SetState(State.Messages) does.
					Messages.gameObject.SetActive(true); Details.gameObject.SetActive(false); StarLog.gameObject.SetActive(false);
					break;
			}
		}

		private void UpdateFriendSlot(FriendViewModel vm, IFriend data, int index)
		{
			vm.Friend = data;
		}
	}
}
