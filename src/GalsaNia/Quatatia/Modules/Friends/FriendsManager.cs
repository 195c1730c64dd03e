/*
 * Connects the friends feature to the backend, the message bus, the park simulation and the task
 * system. Player actions such as inviting, messaging, removing friends and visiting a friend's
 * park go out as calls on FriendsService, and each call's OnComplete/OnError handler turns the
 * result into a bus message, a popup or a log line. Backend notification handlers registered in
 * the constructor turn pushed friend events into popups whose buttons and close callbacks call
 * back into the service, the card manager or statistics. State shared across calls is limited to
 * the current park visit, the last validated invite name, the friends-refresh throttle time and
 * the task-stat table.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Friends.Payment;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using Galsania.Quatatia.Modules.Friends.Scripts;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Logger = GalsaNia.Core.Utils.Logger;
namespace GalsaNia.Quatatia.Modules.Friends
{
	/// <summary>
	/// Serves as the friends service for the rest of the game, as a task handler for friend-related
	/// quests, and as a simulation listener that polls the unread-message count on every simulation
	/// step.
	/// </summary>
	public class FriendsManager : InitializableService, IFriendsManager, ITaskHandler, ISimulationListener
	{
		/// <summary>
		/// Notification type codes, one per backend handler registered in the constructor; each
		/// code gets exactly one handler.
		/// </summary>
		private const int NOTIFICATION_BE_FRIEND_INVITE = 100;
		private const int NOTIFICATION_BE_FRIEND_INVITE_ACCEPTED = 101;
		private const int NOTIFICATION_BE_FRIEND_INVITE_DECLINED = 102;
		private const int NOTIFICATION_BE_FRIEND_NEW_CARD = 103;
		private const int NOTIFICATION_BE_FRIEND_HELPED = 104;
		private const int NOTIFICATION_BE_FRIEND_DELETED = 105;
		private const int NOTIFICATION_BE_GIFT = 120;
		private const int NOTIFICATION_BE_LEVELUP_CARDSELECT = 130;

		/// <summary>
		/// Statistic keys refreshed after invite and star events; InitTaskStats also maps task
		/// types to them, so tasks built on these stats advance when they are refreshed.
		/// </summary>
		public const string STATISTIC_FRIEND_INVITE = "friend_invites";
		public const string STATISTIC_FRIEND_STARS = "friend_stars";

		private FriendsService _service;
		private IGameConstants _gameConstants;
		private ILocalization _loca;
		private IBackendNotificationManager _notifications;
		private IInstanceManager _instanceManager;
		/// <summary>
		/// The park visit in progress, or null; set by VisitFriend and cleared by FriendLeft, and
		/// UpdateJobsByServer does nothing while it is null.
		/// </summary>
		private FriendParkVisit _friendVisit;
		private IUserLevelProvider _userProvider;
		private ICardManager _cards;
		/// <summary>
		/// Name from the latest invite validation that passed; createInviteByUsername_OnComplete
		/// reads it, so only the most recent invite's name is kept.
		/// </summary>
		private string _inviteUsername;
		/// <summary>
		/// Starting at -10 lets the first RefreshFriends call pass the 10-second throttle at any
		/// positive startup time, e.g. at 3 s: 3 - (-10) = 13 &gt; 10.
		/// </summary>
		private float refreshFriendsTimer = -10f;
		private IStatistics _statistics;
		/// <summary>
		/// Task type to statistic mapping, filled in the constructor so CreateTask and AddTaskStat
		/// can rely on it being non-null.
		/// </summary>
		private Dictionary<string, ITaskStat> _taskStats;

		public FriendsManager (FriendsService service, IMessageBus bus, IGameConstants gameConstants, ILocalization loca, IBackendNotificationManager notifications, IInstanceManager instanceManager, IUserLevelProvider userLevel, ICardManager cards, IStatistics statistics, ParkSimulator parkSim) : base(bus)
		{
			_service = service;
			_gameConstants = gameConstants;
			_loca = loca;
			_notifications = notifications;
			_instanceManager = instanceManager;
			_userProvider = userLevel;
			_cards = cards;
			_statistics = statistics;
			// Registering here makes the simulator call AdvanceSimulation, which polls the
			// unread-message count on each step.
			parkSim.RegisterSimulationListener(this);
			// Must run before any task handling, since CreateTask and AddTaskStat read _taskStats
			// without a null check.
			InitTaskStats();

			#region Register OS notification handlers

			// Friend request received
            _notifications.AddNotificationHandler(NOTIFICATION_BE_FRIEND_INVITE, notification =>
			{
				// Reloads the friend list, which is throttled to one request per 10 seconds.
				RefreshFriends();

				// The invite id is kept in the notification data so that OnFriendInviteAccept and
				// OnFriendInviteDecline can read it back through GetData when a button is pressed.
				return new NotificationConfig(typeof(Notifications.Scripts.StandardBackendNotification), new NotificationButton[] {
					new NotificationButton(_loca.GetString("alert_button_yes"), OnFriendInviteAccept),
					new NotificationButton(_loca.GetString("alert_button_no"), OnFriendInviteDecline)
				}, new FriendInviteNotificationData()
				{
					Content = _loca.GetString("friends_invite_message", "user", StringUtils.ReplaceHtmlChars(notification.Params["username"].Value<string>()), "user_level", notification.Params["user_level"].Value<string>()),
					Title = _loca.GetString("friends_invite_title"),
					Id = notification.Id,
					Icon = "icon_hands",
					InviteId = notification.Params["id"].Value<int>()
				});
			});

			// Friend request accepted
            _notifications.AddNotificationHandler(NOTIFICATION_BE_FRIEND_INVITE_ACCEPTED, notification =>
			{
				// Reloads the friend list, subject to the 10-second throttle.
				RefreshFriends();

				return new NotificationConfig(typeof(Notifications.Scripts.StandardBackendNotification), new NotificationButton[] {
					new NotificationButton(_loca.GetString("alert_button_ok"), OnFriendInviteAcceptedClosed),
				}, new BackendNotificationData()
				{
					Content = _loca.GetString("friend_invite_accepted_notification_text", "user", StringUtils.ReplaceHtmlChars(notification.Params["username"].ToString())),
					Title = _loca.GetString("friend_invite_accepted_notification_title"),
					Icon = "icon_hands",
					Id = notification.Id
				});
			});

			// Friend request declined
            _notifications.AddNotificationHandler(NOTIFICATION_BE_FRIEND_INVITE_DECLINED, notification =>
			{
				// Reloads the friend list, subject to the 10-second throttle.
				RefreshFriends();

				return new NotificationConfig(typeof(Notifications.Scripts.StandardBackendNotification), new NotificationButton[] {
					new NotificationButton(_loca.GetString("alert_button_ok"))
				}, new BackendNotificationData()
				{
					Content = _loca.GetString("notification_friend_decline_body", "userName", StringUtils.ReplaceHtmlChars(notification.Params["username"].ToString())),
					Title = _loca.GetString("notification_friend_decline_title"),
					Icon = "freundschaftkündigen",
					Id = notification.Id
				});
			});

			// Friend found new card
            _notifications.AddNotificationHandler(NOTIFICATION_BE_FRIEND_NEW_CARD, notification => 
			{
				// Expects at least three card ids; the first becomes SelectedCard, which
				// OnStarCardSelectionClosed adds to the player's cards, and the other two are only
				// shown.
				JToken[] cards = notification.Params["cards"].Values().ToArray();

				return new NotificationConfig(typeof(FriendCardSelectNotification), new NotificationButton[] {
					new NotificationButton(_loca.GetString("popup_friend_cardselect_button_close"))
				}, new FriendCardSelectNotificationData()
				{
					Content = _loca.GetString("popup_friend_cardselect_text"),
					Title = _loca.GetString("popup_friend_cardselect_title"),
					Id = notification.Id,
					SelectedCard = _cards.GetCard(int.Parse(cards[0].ToString())),
					SecondCard = _cards.GetCard(int.Parse(cards[1].ToString())),
					ThirdCard = _cards.GetCard(int.Parse(cards[2].ToString())),
					OnClose = OnStarCardSelectionClosed
				});
			});

			// Friend deleted account
			_notifications.AddNotificationHandler(NOTIFICATION_BE_FRIEND_DELETED, notification =>
			{
				// The friend list is reloaded first, subject to the throttle, and the popup text
				// is then built from the usernames in the payload.
				RefreshFriends();

				// Each entry of "users" becomes one display name, joined by ConcatUsernames; more
				// than one name selects the plural text.
				JToken[] friendIdsjson = notification.Params["users"].Values().ToArray();
				List<string> friendNames = new List<string>();
				foreach (JToken id in friendIdsjson) {
					friendNames.Add(id.ToString());
				}
				string usernames = ConcatUsernames(friendNames.ToArray());

				return new NotificationConfig(typeof(Notifications.Scripts.StandardBackendNotification), new NotificationButton[] {
					new NotificationButton(_loca.GetString("alert_button_ok"))
				}, new BackendNotificationData()
				{
					Content = friendNames.Count > 1 ? _loca.GetString("friend_deleted_notification_many", "users", usernames) : _loca.GetString("friend_deleted_notification_one", "user", usernames),
					Title = _loca.GetString("friend_deleted_notification_title"),
					Icon = "freundschaftkündigen",
					Id = notification.Id
				});
			});

			// Friend helped you
			_notifications.AddNotificationHandler(NOTIFICATION_BE_FRIEND_HELPED, notification =>
			{
				// Adds the star counts of every entry and keeps each username once, e.g. entries
				// {A, 0.5} and {A, 1} give starSum 1.5 and one name, so the single-friend text is
				// used.
				float starSum = 0f;
				JToken[] starsPerFriend = notification.Params["users"].ToArray();
				List<string> friendNames = new List<string>();
				foreach (JToken star in starsPerFriend) {
					starSum += float.Parse(star["count"].ToString());
					string name = star["username"].ToString();
					if(!friendNames.Contains(name)) {
						friendNames.Add(name);
					}
				}
				string usernames = ConcatUsernames(friendNames.ToArray());

				// Asks the backend for the new star total; getStars_OnComplete publishes it as a
				// StarsChangedMessage.
				RefreshStars();

				// The half-star icon appears only when the summed stars are exactly 0.5; any other
				// total uses the full star icon.
				return new NotificationConfig(typeof(Notifications.Scripts.StandardBackendNotification), new NotificationButton[] {
					new NotificationButton(_loca.GetString("alert_button_ok"), OnFriendHelpedClosed)
				}, new BackendNotificationData()
				{
					Content = _loca.GetString(friendNames.Count > 1 ? "popup_friend_helped_many_helped" : "popup_friend_helped_one_helped", "friends", usernames, "stars", string.Empty + starSum),
					Title = _loca.GetString("popup_friend_helped_title"),
					Icon = starSum == 0.5 ? "halfstar" : "freundschaftsstern01",
					Id = notification.Id
				});
			});

			// Friend LevelUp card choice
			_notifications.AddNotificationHandler(NOTIFICATION_BE_LEVELUP_CARDSELECT, notification =>
			{
				// Each id in "cards" becomes one selectable card; the popup has no buttons, and
				// closing it goes through OnFriendCardSelectionClosed.
				JToken[] parameters = notification.Params["cards"].Values().ToArray();
				List<ICard> cards = new List<ICard>(); 
				foreach (JToken card in parameters) {
					cards.Add(_cards.GetCard(int.Parse(card.ToString())));
				}

				return new NotificationConfig(typeof(FriendGiftNotification), new NotificationButton[] {
				}, new FriendGiftNotificationData()
				{
					Content = _loca.GetString("popup_levelup_cardselect_text"),
					Title = _loca.GetString("popup_levelup_cardselect_title"),
					Id = notification.Id,
					Cards = cards,
					OnClose = OnFriendCardSelectionClosed
				});
			});

			// Friend Gift
			_notifications.AddNotificationHandler(NOTIFICATION_BE_GIFT, notification =>
			{
				// Card ids and user ids are paired by index, so "user" must hold at least as many
				// entries as "card"; one gift is built per card.
				JToken[] cardIds = notification.Params["card"].Values().ToArray();
				JToken[] userIds = notification.Params["user"].Values().ToArray();
				List<FriendGift> gifts = new List<FriendGift>();

				for (int i = 0; i < cardIds.Length; ++i) {
					gifts.Add(new FriendGift(_cards.GetCard(int.Parse(cardIds [i].ToString())), userIds [i].ToString()));
				}
					
				// Closing this popup reloads all cards from the backend instead of adding the
				// gifts locally.
				return new NotificationConfig(typeof(FriendGiftReceivedNotification), new NotificationButton[] {
					new NotificationButton(_loca.GetString("alert_button_ok"))
				}, new FriendGiftReceivedNotificationData()
				{
					Content = _loca.GetString("friend_gift_recieve_gotten_cards"),
					Title = _loca.GetString("friend_gift_recieved_notification_title"),
					ContentTitle = _loca.GetString("friend_gift_recieve_friends_gift"),
					Id = notification.Id,
					Gifts = gifts,
					OnClose = OnFriendGiftReceivedClosed
				});
			});

			#endregion
		}

		/// <summary>
		/// Requests the PreInit phase of service initialization.
		/// </summary>
		public override InitPriority Priority {
			get {
				return InitPriority.PreInit;
			}
		}


		/// <summary>
		/// Attaches a handler to every service call's OnComplete and OnError events;
		/// DeInitializeSelf must detach the same pairs, so any call added here needs a matching
		/// removal there.
		/// </summary>
		protected override void InitializeSelf ()
		{
			_service.getFriends.OnComplete    += getFriends_OnComplete;
			_service.getFriends.OnError       += getFriends_OnError;

			_service.getStars.OnComplete      += getStars_OnComplete;
			_service.getStars.OnError         += getStars_OnError;

			_service.validateInvite.OnComplete += validateInvite_OnComplete;
			_service.validateInvite.OnError    += validateInvite_OnError;

			_service.createInviteByUsername.OnComplete += createInviteByUsername_OnComplete;
			_service.createInviteByUsername.OnError    += createInviteByUsername_OnError;

			_service.removeFriend.OnComplete += removeFriend_OnComplete;
			_service.removeFriend.OnError    += removeFriend_OnError;

			_service.acceptInvite.OnComplete += acceptInvite_OnComplete;
			_service.acceptInvite.OnError    += acceptInvite_OnError;

			_service.declineInvite.OnComplete += declineInvite_OnComplete;
			_service.declineInvite.OnError    += declineInvite_OnError;

			_service.getMessages.OnComplete += getMessages_OnComplete;
			_service.getMessages.OnError    += getMessages_OnError;

			_service.getOutboxMessages.OnComplete += getOutboxMessages_OnComplete;
			_service.getOutboxMessages.OnError    += getOutboxMessages_OnError;

			_service.createMessage.OnComplete += createMessage_OnComplete;
			_service.createMessage.OnError    += createMessage_OnError;

			_service.createMultiMessage.OnComplete += createMultiMessage_OnComplete;
			_service.createMultiMessage.OnError    += createMultiMessage_OnError;

			_service.deleteMessage.OnComplete += deleteMessage_OnComplete;
			_service.deleteMessage.OnError    += deleteMessage_OnError;

			// The batch delete shares the single-delete error handler, which shows the generic
			// connection error.
			_service.deleteMessages.OnComplete += deleteMessages_OnComplete;
			_service.deleteMessages.OnError    += deleteMessage_OnError;

			_service.getMessage.OnComplete += getMessage_OnComplete;
			_service.getMessage.OnError    += getMessage_OnError;

			_service.updateNote.OnComplete += updateNote_OnComplete;
			_service.updateNote.OnError    += updateNote_OnError;

			_service.jobDone.OnComplete += jobDone_OnComplete;
			_service.jobDone.OnError    += jobDone_OnError;

			_service.getFriendJobs.OnComplete += getFriendJobs_OnComplete;
			_service.getFriendJobs.OnError    += getFriendJobs_OnError;

			_service.getFriendSuggestions.OnComplete += getFriendSuggestions_OnComplete;
			_service.getFriendSuggestions.OnError    += getFriendSuggestions_OnError;

			_service.getUnreadMessageCount.OnComplete += getUnreadMessageCount_OnComplete;
			_service.getUnreadMessageCount.OnError    += getUnreadMessageCount_OnError;

            // These bus subscriptions go through AddSubscribtionForCleanup rather than
            // DeInitializeSelf, so the base service owns their removal.
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<CompleteFriendJobsResponse>>(OnCompleteJobsBought));
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<CompleteAllFriendJobsResponse>>(OnCompleteAllJobsBought));

			// Announces this instance to the task system, which then calls CreateTask,
			// CreateTaskAction and CreateImageProvider for friend task types.
			_bus.Publish(new RegisterTaskHandlerMessage(this));
			// Set last, after every handler and subscription is in place.
			IsInitializedSelf = true;
		}

		/// <summary>
		/// Mirrors InitializeSelf, detaching the same service events.
		/// </summary>
		protected override void DeInitializeSelf ()
		{
			_service.getFriends.OnComplete    -= getFriends_OnComplete;
			_service.getFriends.OnError       -= getFriends_OnError;

			_service.getStars.OnComplete      -= getStars_OnComplete;
			_service.getStars.OnError         -= getStars_OnError;

			_service.validateInvite.OnComplete -= validateInvite_OnComplete;
			_service.validateInvite.OnError    -= validateInvite_OnError;

			_service.createInviteByUsername.OnComplete -= createInviteByUsername_OnComplete;
			_service.createInviteByUsername.OnError    -= createInviteByUsername_OnError;

			_service.removeFriend.OnComplete -= removeFriend_OnComplete;
			_service.removeFriend.OnError    -= removeFriend_OnError;

			_service.acceptInvite.OnComplete -= acceptInvite_OnComplete;
			_service.acceptInvite.OnError    -= acceptInvite_OnError;

			_service.declineInvite.OnComplete -= declineInvite_OnComplete;
			_service.declineInvite.OnError    -= declineInvite_OnError;

			_service.getMessages.OnComplete -= getMessages_OnComplete;
			_service.getMessages.OnError    -= getMessages_OnError;

			_service.getOutboxMessages.OnComplete -= getOutboxMessages_OnComplete;
			_service.getOutboxMessages.OnError    -= getOutboxMessages_OnError;

			_service.createMessage.OnComplete -= createMessage_OnComplete;
			_service.createMessage.OnError    -= createMessage_OnError;

			_service.createMultiMessage.OnComplete -= createMultiMessage_OnComplete;
			_service.createMultiMessage.OnError    -= createMultiMessage_OnError;

			_service.deleteMessage.OnComplete -= deleteMessage_OnComplete;
			_service.deleteMessage.OnError    -= deleteMessage_OnError;

			_service.deleteMessages.OnComplete -= deleteMessages_OnComplete;
			_service.deleteMessages.OnError    -= deleteMessage_OnError;

			_service.getMessage.OnComplete -= getMessage_OnComplete;
			_service.getMessage.OnError    -= getMessage_OnError;

			_service.updateNote.OnComplete -= updateNote_OnComplete;
			_service.updateNote.OnError    -= updateNote_OnError;

			_service.jobDone.OnComplete -= jobDone_OnComplete;
			_service.jobDone.OnError    -= jobDone_OnError;

			_service.getFriendJobs.OnComplete -= getFriendJobs_OnComplete;
			_service.getFriendJobs.OnError    -= getFriendJobs_OnError;

			_service.getFriendSuggestions.OnComplete -= getFriendSuggestions_OnComplete;
			_service.getFriendSuggestions.OnError    -= getFriendSuggestions_OnError;

			_service.getUnreadMessageCount.OnComplete -= getUnreadMessageCount_OnComplete;
			_service.getUnreadMessageCount.OnError    -= getUnreadMessageCount_OnError;
		}

		/// <summary>
		/// Joins names with commas and puts the localized "and" before the last one, e.g. [A, B,
		/// C]: i=0 adds "A, " (i+1 &lt; 3), i=1 adds "B" plus " and " (i+2 == 3), i=2 adds "C",
		/// giving "A, B and C". One name returns it unchanged and an empty array returns an empty
		/// string.
		/// </summary>
		private string ConcatUsernames(string[] usernames) {
			string usernameString = string.Empty;
			for (int i = 0; i < usernames.Length; i++) {
				usernameString += usernames[i];
				if (i + 2 == usernames.Length) {
					usernameString += " " + _loca.GetString("and") + " ";
				} else if (i + 1 < usernames.Length) {
					usernameString += ", ";
				}
			}
			return usernameString;
		}

		#region IFriendsManager implementation

		/// <summary>
		/// Requests are dropped, not queued, when less than 10 seconds have passed since the last
		/// request, e.g. calls at 3 s, 8 s and 13.5 s send requests only at 3 s and 13.5 s. The
		/// page size comes from the "max_friend_amount" game constant, with offset 0.
		/// </summary>
		public void RefreshFriends ()
		{
			bool refreshTimeOver = Time.realtimeSinceStartup - refreshFriendsTimer > 10;
			if (refreshTimeOver) {
				refreshFriendsTimer = Time.realtimeSinceStartup;
				_service.GetFriends ((int)_gameConstants.GetNumber ("max_friend_amount"), 0);
			}
		}

		public void RefreshStars ()
		{
			_service.GetStars ();
		}

		public void ValidateInvite (string name)
		{
			_service.ValidateInvite (name);
		}

		/// <summary>
		/// Opens the invite input popup; its extra button requests friend suggestions, and
		/// OnInviteClosed reads the typed name to start validation.
		/// </summary>
		public void OpenFriendInvite ()
		{
			Logger.Log ("[Friends] Attempting friend invite", LogLevel.MessageFlow);
			_bus.Publish(new ShowPopupMessage(this, typeof(FriendInviteNotification), new NotificationButton[] { 
				new NotificationButton(_loca.GetString("friend_invite_suggest_friends"), OnSuggestFriends)
			}, new StandardNotificationData() { 
				Title = _loca.GetString("friend_invite_title")
			}));
		}

		public void RemoveFriend (int id)
		{
			_service.RemoveFriend (id);
		}

		public void GetOffsettedInboxMessages (int count, int offset)
		{
			_service.GetMessages (count, offset);
		}

		/// <summary>
		/// Same service call as GetOffsettedInboxMessages, with count and offset both 0.
		/// </summary>
		public void GetInboxMessages ()
		{
			_service.GetMessages (0, 0);
		}

		public void GetOutboxMessages (int count, int offset)
		{
			_service.GetOutboxMessages (count, offset);
		}

		public void SendMessage (string recipient, string subject, string content)
		{
			_service.CreateMessage (recipient, subject, content);
		}

		public void SendMessage (int[] recipients, string subject, string content)
		{
			_service.CreateMultiMessage (recipients, subject, content);
		}

		public void DeleteMessage (int messageId)
		{
			_service.DeleteMessage (messageId);
		}

		public void GetMessage (int messageId)
		{
			_service.GetMessage (messageId);
		}

		public void UpdateNote (int id, string note)
		{
			_service.UpdateNote (id, note);
		}

		//fires getFriendJob complete
		public void GetFriendStarLogJobs (IFriend f)
		{
			Logger.Log ("[Friends] Requesting StarLog data", LogLevel.MessageFlow);
			_service.GetFriendJobs (f.UserId);
		}

		/// <summary>
		/// Wires the visit's return and job events before Execute, and stores the visit so job
		/// results from the server can be applied to it later.
		/// </summary>
		public void VisitFriend (IFriend friend)
		{
			FriendParkVisit visit = new FriendParkVisit (friend, _bus, _instanceManager);
			_friendVisit = visit;
			visit.OnReturn += OnFriendVisitReturn;
			visit.OnJobDone += OnFriendJobDone;
			visit.Execute ();
		}

		/// <summary>
		/// Detaches both visit handlers and clears the visit, so later job responses or purchases
		/// no longer update a visit.
		/// </summary>
		private void FriendLeft ()
		{
			if (_friendVisit != null) {
				_friendVisit.OnReturn -= OnFriendVisitReturn;
				_friendVisit.OnJobDone -= OnFriendJobDone;
				_friendVisit = null;
			}
		}

		public IFriendsUiSubject GetVisitingFriend ()
		{
			return _friendVisit;
		}
		#endregion

		#region private utils

		private void ShowGenericError ()
		{
			ShowError (_loca.GetString ("generic_connection_error_action"));
		}

		/// <summary>
		/// Publishes the error popup on the channel for ShowPopupMessage, so popup subscribers
		/// receive it.
		/// </summary>
		private void ShowError (string message)
		{
			_bus.Publish<ShowPopupMessage> (new ShowErrorMessage (this, message, null));
		}

		/// <summary>
		/// Shown only while a visit is active, from UpdateJobsByServer; ShowInForeignPark lets it
		/// appear inside the friend's park, and "yes" leads back home through OnLeaveZooPopup.
		/// </summary>
		private void ShowStarReceivedPopup (string friendName)
		{
			NotificationConfig cfg = new NotificationConfig (typeof(StandardNotification), new NotificationButton[] { 
				new NotificationButton (_loca.GetString ("alert_button_yes"), OnLeaveZooPopup),
				new NotificationButton (_loca.GetString ("alert_button_no"))
			}, new StandardNotificationData () { 
				Title = _loca.GetString ("popup_star_received_title"),
				Content = _loca.GetString ("popup_star_received_content", "user", friendName),
				Icon = "halfstar",
				ShowInForeignPark = true
			});

			_bus.Publish (new ShowPopupMessage (this, cfg));
		}

		/// <summary>
		/// Closes this popup at once, then ends the visit through OnReturnToParkClick.
		/// </summary>
		private void OnLeaveZooPopup(INotification not){
			(not as StandardNotification).CloseInstant ();
			new WaitForEndOfFrame ();
			OnReturnToParkClick (not);
		}

		public void DeleteMessages (int[] messageIds)
		{
			_service.DeleteMessages (messageIds);
		}

		#endregion

		#region ISimulationListener implementation

		/// <summary>
		/// Called by the park simulator on every step; it only polls the unread-message count.
		/// </summary>
		public void AdvanceSimulation (ParkState state)
		{
			RefreshUnreadMessages ();
		}

		public void UpdateSimulation ()
		{
		}

		public void RefreshUnreadMessages ()
		{
			_service.GetUnreadMessageCount ();
		}

		#endregion

		#region API Callbacks

		/// <summary>
		/// Publishes the friend page together with the total count and the friend jobs sent by the
		/// backend.
		/// </summary>
		void getFriends_OnComplete (GetFriendsResult result)
		{
			_bus.Publish (new FriendsChangedMessage(
				this, result.data.Cast<IFriend>(), result.total, result.friend_jobs
			));
		}

		void getStars_OnError (WebError obj)
		{
			Logger.Log ("[Friends]GetStars failed: " + obj.message, LogLevel.Warning);
		}

		void getStars_OnComplete (float stars)
		{
			_bus.Publish(new StarsChangedMessage(this, stars));
		}

		void getFriends_OnError (WebError obj)
		{
			Logger.Log ("[Friends]GetFriends failed: " + obj.message, LogLevel.Warning);
		}

		void validateInvite_OnError (WebError obj)
		{
			Logger.Log ("[Friends]Validate Invite failed: " + obj.message, LogLevel.Warning);
		}

		/// <summary>
		/// New and Deleted states are the only ones that go on to send an invite and show no popup
		/// here; every other state shows a popup with the text chosen below. Only the default
		/// branch (any state not listed) sets marked, so its button reopens the invite dialog.
		/// </summary>
		void validateInvite_OnComplete (ValidateInviteResult response)
		{
			string answer = null;
			string icon = "freundschaftkündigen";
			bool marked = false;
			switch (response.State) {
			case(ValidateInviteState.New):
			case(ValidateInviteState.Deleted):
				_inviteUsername = response.Username;
				_service.CreateInviteByUsername (response.Username);
				break;
			case(ValidateInviteState.Occupied):
				answer = _loca.GetString ("friend_invite_view_model_slot_occupied", "player", response.Username);
				break;
			case(ValidateInviteState.Invite):
				answer = _loca.GetString ("friend_invite_view_model_already_in_list", "player", response.Username);
				icon = "freundschaftkündigen";
				break;
			case(ValidateInviteState.Accepted):
				answer = _loca.GetString ("friend_invite_view_model_friendship_list", "player", response.Username);
				icon = "freundschaftkündigen";
				break;
			case(ValidateInviteState.Amount):
				answer = _loca.GetString ("friend_invite_view_model_too_many_friends", "player", response.Username);
				break;
			case(ValidateInviteState.Blocked):
				answer = _loca.GetString ("friend_invite_view_model_blocked");
				break;
			case(ValidateInviteState.ConnectionError):
				answer = _loca.GetString ("generic_connection_error_action");
				icon = "error";
				break;
			case(ValidateInviteState.Friendfeature):
				answer = _loca.GetString ("friend_invite_friend_feature_disabled");
				icon = "error";
				break;
			case(ValidateInviteState.User):
				answer = _loca.GetString ("friend_invite_view_model_blocked");
				icon = "error";
				break;
			default:
				answer = _loca.GetString ("friend_invite_view_model_unknown_user");
				icon = "error";
				marked = true;
				break;
			}

			// Answer stays null only in the New/Deleted branch, where
			// createInviteByUsername_OnComplete shows the result instead.
			if (answer != null) {
				NotificationConfig cfg;
				if (marked) {
					cfg = new NotificationConfig (typeof(StandardNotification), new NotificationButton[] {
					new NotificationButton (_loca.GetString ("friend_invite_window_go_back"), OnValidateMessageClosed)
					}, new StandardNotificationData () { 
						Title = _loca.GetString ("friend_invite_title"),
						Content = answer,
						Icon = icon
					});
				} else {
					cfg = new NotificationConfig (typeof(StandardNotification), new NotificationButton[] {
					new NotificationButton (_loca.GetString ("friend_invite_window_go_back"))
					}, new StandardNotificationData () { 
						Title = _loca.GetString ("friend_invite_title"),
						Content = answer,
						Icon = icon
					});
				}
				_bus.Publish (new ShowPopupMessage (this, cfg));
			}

			// Runs for every validation result, including those that showed a rejection popup.
			_statistics.RefreshStat (STATISTIC_FRIEND_INVITE);
		}
			
		/// <summary>
		/// Reopens the invite input popup so the player can enter another name.
		/// </summary>
		void OnValidateMessageClosed (INotification notification)
		{
			OpenFriendInvite ();
		}

		void createInviteByUsername_OnError (WebError obj)
		{
			Logger.Log ("[Friends]Create invite by username failed: " + obj.message, LogLevel.MessageFlow);
		}

		/// <summary>
		/// Both outcomes end by publishing FriendInvitedMessage; on failure the go-back button
		/// reopens the invite dialog.
		/// </summary>
		void createInviteByUsername_OnComplete (bool success)
		{
			if (success) {
				NotificationConfig cfg = new NotificationConfig (typeof(StandardNotification), new NotificationButton[] {
					new NotificationButton (_loca.GetString ("close_window_button"))
				}, new StandardNotificationData () { 
					Title = _loca.GetString ("friend_invite_title"),
					Content = _loca.GetString ("friend_invite_view_model_friendship_invitation", "player", _inviteUsername),
					Icon = "icon_hands"
				});
				_bus.Publish (new ShowPopupMessage (this, cfg));
			} else {
				NotificationConfig cfg = new NotificationConfig (typeof(StandardNotification), new NotificationButton[] {
					new NotificationButton (_loca.GetString ("friend_invite_window_go_back"), OnValidateMessageClosed)
				}, new StandardNotificationData () {
					Title = _loca.GetString ("friend_invite_title"),
					Content = _loca.GetString ("generic_connection_error_action"),
					Icon = "error"
				});
				_bus.Publish (new ShowPopupMessage (this, cfg));
			}
			_bus.Publish (new FriendInvitedMessage (this));
		}

		/// <summary>
		/// Starts validation with the text the player typed into the invite popup.
		/// </summary>
		public void OnInviteClosed (INotification notification)
		{
			ValidateInvite (((FriendInviteNotification)notification).InputLabel.text);
		}

		private void OnSuggestFriends (INotification notification)
		{
			_service.GetFriendSuggestions ();
		}

		void removeFriend_OnError (WebError obj)
		{
			Logger.Log ("[Friends]Remove friend failed: " + obj.message, LogLevel.Warning);
		}

		void removeFriend_OnComplete (bool success)
		{
			if (success) {
				_bus.Publish (new FriendRemovedMessage (this));
			} else {
				ShowGenericError ();
			}
		}

		/// <summary>
		/// Both handlers assume the notification carries FriendInviteNotificationData, as set up by
		/// the invite handler in the constructor.
		/// </summary>
		private void OnFriendInviteAccept (INotification notification)
		{
			_service.AcceptInvite ((notification.GetData () as FriendInviteNotificationData).InviteId);
		}
			
		private void OnFriendInviteDecline (INotification notification)
		{
			_service.DeclineInvite ((notification.GetData () as FriendInviteNotificationData).InviteId);
		}

		void declineInvite_OnError (WebError obj)
		{
			Logger.Log ("[Friends]Decline Invite failed: " + obj.message, LogLevel.MessageFlow);
		}

		void declineInvite_OnComplete (bool response)
		{
		}

		void acceptInvite_OnError (WebError obj)
		{
			Logger.Log ("[Friends]Accept invite failed: " + obj.message, LogLevel.MessageFlow);
		}

		/// <summary>
		/// Only failures with reason Deleted or Amount show an error; other failures and every
		/// success stay silent.
		/// </summary>
		void acceptInvite_OnComplete (AcceptInviteResult response)
		{
			if (!response.Success) {
				if (response.Reason == ValidateInviteState.Deleted) {
					ShowError (_loca.GetString ("friends_invite_returned_text"));
				} else if (response.Reason == ValidateInviteState.Amount) {
					ShowError (_loca.GetString ("friends_your_list_full_text"));
				}
			}
		}

		void getMessages_OnError (WebError error)
		{
			Logger.Log ("[Friends]Get messages failed: " + error.message, LogLevel.Warning);
		}

		/// <summary>
		/// Messages are tagged as inbox before publishing so subscribers can tell them apart from
		/// outbox pages, and the unread count is queried again after every inbox load.
		/// </summary>
		void getMessages_OnComplete (GetMessagesResult response)
		{
			for (int i = 0; i < response.Data.Count; ++i) {
				response.Data [i].MessageBox = MessageBoxType.Inbox;
			}
			_bus.Publish (new FriendMessagesChangedMessage (this, response.Data.Cast<IFriendMessage> (), MessageBoxType.Inbox, response.Offset, response.Total));
			RefreshUnreadMessages ();
		}

		void getOutboxMessages_OnError (WebError error)
		{
			Logger.Log ("[Friends]Get outbox messages failed: " + error.message, LogLevel.Warning);
		}

		/// <summary>
		/// Tags each message as outbox; no unread refresh is made here.
		/// </summary>
		void getOutboxMessages_OnComplete (GetOutboxMessagesResult response)
		{
			for (int i = 0; i < response.Data.Count; ++i) {
				response.Data [i].MessageBox = MessageBoxType.Outbox;
			}
			_bus.Publish (new FriendMessagesChangedMessage (this, response.Data.Cast<IFriendMessage> (), MessageBoxType.Outbox, response.Offset, response.Total));
		}

		/// <summary>
		/// A connection failure becomes the ERROR_CONNECTION_FAULT result, so subscribers get one
		/// message type for success and failure.
		/// </summary>
		void createMessage_OnError (WebError error)
		{
			_bus.Publish (new FriendMessageCreatedMessage (this, CreateMessageResult.ERROR_CONNECTION_FAULT));
		}

		void createMessage_OnComplete (CreateMessageResult response)
		{
			_bus.Publish (new FriendMessageCreatedMessage (this, response));
		}

		void createMultiMessage_OnError (WebError error)
		{
			_bus.Publish (new FriendMessageCreatedMessage (this, CreateMessageResult.ERROR_CONNECTION_FAULT));
		}

		void createMultiMessage_OnComplete (CreateMessageResult response)
		{
			_bus.Publish (new FriendMessageCreatedMessage (this, response));
		}

		void deleteMessage_OnError (WebError obj)
		{
			ShowGenericError ();
		}

		/// <summary>
		/// A single delete fills MessageId and a batch delete fills MessageIds of the same message
		/// type.
		/// </summary>
		void deleteMessage_OnComplete (int messageId)
		{
			_bus.Publish (new FriendMessageDeletedMessage (this) { MessageId = messageId });
		}

		void deleteMessages_OnComplete (int[] result)
		{
			_bus.Publish (new FriendMessageDeletedMessage (this) { MessageIds = result });
		}

		void getMessage_OnError (WebError obj)
		{
		}

		void getUnreadMessageCount_OnComplete (int count)
		{
			_bus.Publish (new FriendMessagesCountedMessage (this, count));
		}

		void getUnreadMessageCount_OnError (WebError error)
		{
			Logger.Log ("[Friends]Count unread messages failed: " + error.message, LogLevel.Warning);
		}

		void getMessage_OnComplete (VOMessage msg)
		{
			_bus.Publish (new FriendMessageReceivedMessage (this, msg));
		}

		void updateNote_OnError (WebError error)
		{
			Logger.Log ("[Friends]Update friend note failed: " + error.message, LogLevel.Warning);
		}

		void updateNote_OnComplete (UpdateNoteResult response)
		{
			_bus.Publish (new FriendNoteChangedMessage (this));
		}

		void getFriendJobs_OnError (WebError error)
		{
			Logger.Log ("[Friends]Update friend jobs failed: " + error.message, LogLevel.Warning);
		}

		/// <summary>
		/// Builds one log entry per calendar day, newest first, starting today. A matching server
		/// entry has its time moved to midday and is taken out of the pending list; a day with no
		/// match gets an empty entry. Entries dated after the day being checked are dropped. Trace
		/// with today as day 100 and entries on days 100 and 98: offset 0 matches day 100, offset 1
		/// adds an empty day 99, offset 2 matches day 98, and the list empties, giving three
		/// entries.
		/// </summary>
		void getFriendJobs_OnComplete (List<VOFriendStarLogEntry> response)
		{
			Logger.Log ("[Friends] Processing StarLog data", LogLevel.MessageFlow);
			// Starts as the same list object as the response, so the Remove below changes the
			// caller's list until Except replaces it with a copy.
			List<VOFriendStarLogEntry> registry = response;
			List<VOFriendStarLogEntry> sortedRegistry = new List<VOFriendStarLogEntry>();

			//figure out todays date, time is set to 0:00:00
			DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

			//day offset
			int offset = 0;
			// Ends only when every server entry has been either matched or dropped; each pass
			// moves one day further back.
			while (registry.Count != 0) {
				//for each day, its date is calculated by subtracting the offset (and set to midday)
				DateTime compareDate = now.AddDays(-offset);
				// cDate is the midday time written into a matched entry; compareDate (midnight) is
				// used for comparisons and for empty days.
				DateTime cDate = now.AddDays(-offset).AddHours(12);
				bool progressAdded = false;
				List<VOFriendStarLogEntry> entriesToSkip = new List<VOFriendStarLogEntry>();

				//for each entry in registry we compare its date to the date computed
				foreach (VOFriendStarLogEntry entry in registry) {
					int starDay;
					int compDay;
					try{
					//if friend is from a different timezone the date is badly formated, so we convert it back to UTC
						starDay = entry.date.ToUniversalTime().DayOfYear;
						compDay = compareDate.ToUniversalTime().DayOfYear;
					}catch{
					//If an exception is thrown we treat both dates as if the were today
						starDay = DateTime.Now.ToUniversalTime().DayOfYear;
						compDay = DateTime.Now.ToUniversalTime().DayOfYear;
					}
					if (starDay == compDay && entry.date.Year == compareDate.Year){
						//if its the same date, we change its time to midday and append it
						entry.date = cDate;
						sortedRegistry.Add(entry);
						progressAdded = true;
						// Takes at most one entry per day; further entries for the same day are
						// matched on later passes against earlier dates, or dropped.
						break;
					}else if ((starDay > compDay && entry.date.Year >= compareDate.Year) || entry.date.Year > compareDate.Year){
						//if the entry date is after computed date (including year) it means that it refers to
						//a previous week or progressed week, so we save it to be skipped later.
						entriesToSkip.Add(entry);
					}
				}

				//we skip all the entries we have previously marked as out of date for the new week
				if(entriesToSkip.Count > 0){
					// Except builds a new list, so later changes no longer touch the response
					// list.
					registry = registry.Except(entriesToSkip).ToList();
				}

				//if the date did not match any entry from the current week, it is out backend tells us
				//that it has no recollection of friends activity that day, so we add it with a progress
				//of 0/10.
				if(!progressAdded){
					sortedRegistry.Add(new VOFriendStarLogEntry{date = (compareDate)});
				}else{
				//if the backend tells us that it has done's a new star that day, then we remove the last
				//entry from the list
					registry.Remove(sortedRegistry.Last());
				}
				offset++;
			}

			//we publish the result
            _bus.Publish(new FriendStarLogEntriesChangedMessage(this, sortedRegistry.ToArray()));
		}

		/// <summary>
		/// A non-empty list opens the suggestions popup; an empty one shows an info popup instead.
		/// </summary>
		void getFriendSuggestions_OnComplete (GetFriendSuggestionsResult response)
		{
			NotificationConfig cfg;
			if (response.data.Count > 0) {
				cfg = new NotificationConfig (typeof(FriendSuggestionsNotification), new NotificationButton[]{
					new NotificationButton(_loca.GetString("alert_button_cancel"))
				}, new FriendSuggestionsNotificationData() {
					Title = _loca.GetString ("popup_friend_suggestions_title"),
					FriendSuggestions = response.data
				});		
			} else {
				cfg = new NotificationConfig (typeof(StandardNotification), new NotificationButton[]{ 
					new NotificationButton(_loca.GetString("alert_button_ok"))
				}, new StandardNotificationData() {
					Title = _loca.GetString ("popup_no_friend_suggestions_found_title"),
					Content = _loca.GetString ("popup_no_friend_suggestions_found_content"),
					Icon = "error"
				});		
			}
			_bus.Publish (new ShowPopupMessage (this, cfg));
		}

		void getFriendSuggestions_OnError (WebError error)
		{
			Logger.Log ("[Friends]Fetching of friend suggestions failed: " + error.message, LogLevel.Warning);
		}

		#endregion

		#region friend visit handling
		/// <summary>
		/// Reports jobs only when the visit's count differs from the friend's stored count and is
		/// positive, then ends the visit. The response arrives after FriendLeft has cleared the
		/// visit, so it only grants XP.
		/// </summary>
		private void OnFriendVisitReturn (IFriendsUiSubject subject)
		{
			if (subject.JobsDone != subject.Friend.JobsDone && subject.JobsDone > 0) {
				_service.JobDone (subject.Friend.UserId, subject.JobsDone);
			}
			FriendLeft ();
		}

		/// <summary>
		/// Reports as soon as the visit reaches 10 jobs while the friend's stored count is still
		/// below 10, so the star can be handled during the visit.
		/// </summary>
		private void OnFriendJobDone (IFriendsUiSubject subject)
		{
			if (subject.JobsDone >= 10 && subject.Friend.JobsDone < 10) {
				_service.JobDone (subject.Friend.UserId, subject.JobsDone);
			}
		}

		void jobDone_OnError (WebError error)
		{
			Logger.Log ("[Friends]JobDone failed: " + error.message, LogLevel.Warning);
		}

		/// <summary>
		/// Applies the server's job counts to the active visit, if any, and always credits the
		/// granted XP.
		/// </summary>
		void jobDone_OnComplete (JobDoneResult result)
		{
			UpdateJobsByServer (result.JobsDone, result.JobsOpen);
			_userProvider.GrantedXp (result.GrantedXp);
		}



		/// <summary>
		/// Copies the server counts into the visited friend and the visit view; 10 or more done
		/// jobs shows the star popup and refreshes the star statistic.
		/// </summary>
		private void UpdateJobsByServer (int jobsDone, int jobsOpen)
		{
			if (_friendVisit == null) {
				return;
			}

			_friendVisit.Friend.JobsDone = jobsDone;
			_friendVisit.Friend.JobsOpen = jobsOpen;
			_friendVisit.UpdateJobs (jobsDone);

			if (jobsDone >= 10) {
				ShowStarReceivedPopup (_friendVisit.Friend.Name);
				_statistics.RefreshStat (STATISTIC_FRIEND_STARS);
			}
		}

		/// <summary>
		/// Assumes a visit is active; it is reached only from the star popup that
		/// UpdateJobsByServer shows during a visit.
		/// </summary>
		private void OnReturnToParkClick (INotification not)
		{
			_friendVisit.GoBack ();
		}

		/// <summary>
		/// A purchased job completion is treated as the server reporting 10 done and 0 open, which
		/// also brings up the star popup.
		/// </summary>
		private void OnCompleteJobsBought (PaymentSuccessMessage<CompleteFriendJobsResponse> msg)
		{
			_userProvider.GrantedXp (msg.Response.Data.GrantedXp);
			UpdateJobsByServer (10, 0);
		}

		/// <summary>
		/// Grants the XP, shows how much was granted and refreshes the star statistic; no visit
		/// state is changed here.
		/// </summary>
		private void OnCompleteAllJobsBought (PaymentSuccessMessage<CompleteAllFriendJobsResponse> msg)
		{
			_userProvider.GrantedXp (msg.Response.Data.GrantedXp);

			NotificationConfig cfg = new NotificationConfig (typeof(StandardNotification), new NotificationButton[] {
				new NotificationButton (_loca.GetString ("alert_button_ok"))
			}, new StandardNotificationData () { 
				Title = _loca.GetString ("popup_all_friend_jobs_completed_title"),
				Content = _loca.GetString ("popup_all_friend_jobs_completed_content"),
				AdditionalData = new List<PopupDisplayData>() { 
					new PopupDisplayData() { 
						Value = StringUtils.FormatNumber(msg.Response.Data.GrantedXp.XpGranted) + string.Empty,
						ValueType = PopupDisplayData.ValueTypes.Xp,
						Description = Loca.Get("popup_achievement_granted_xp", "xp", string.Empty)
					}
				},
				Icon = "freundschaftsstern01",
				ShowInForeignPark = true
			});
			_bus.Publish (new ShowPopupMessage (this, cfg));
			_statistics.RefreshStat (STATISTIC_FRIEND_STARS);
		}
		#endregion

		#region friend notification events
		/// <summary>
		/// Adds the first of the three offered cards once, whatever else was shown.
		/// </summary>
		private void OnStarCardSelectionClosed (INotification notification)
		{
			FriendCardSelectNotification cardNotification = notification as FriendCardSelectNotification;
			ICard card = (cardNotification.GetData() as FriendCardSelectNotificationData).SelectedCard;
			_cards.AddCard (card, 1);
		}

		/// <summary>
		/// Adds a card only if the player picked one; closing without a choice grants nothing.
		/// </summary>
		private void OnFriendCardSelectionClosed (INotification notification)
		{
			FriendGiftNotification giftNotification = notification as FriendGiftNotification;
			ICard card = giftNotification.SelectedCard;
			if (card != null) {
				_cards.AddCard (card, 1);
			}
		}

		/// <summary>
		/// Gifts are already stored server-side, so the local card list is reloaded instead of
		/// adding cards one by one.
		/// </summary>
		private void OnFriendGiftReceivedClosed (INotification notification)
		{
			_cards.RefreshCards ();
		}

		private void OnFriendInviteAcceptedClosed (INotification notification)
		{
			_statistics.RefreshStat (STATISTIC_FRIEND_INVITE);
		}

		private void OnFriendHelpedClosed (INotification notification)
		{
			_statistics.RefreshStat (STATISTIC_FRIEND_STARS);
		}
		#endregion

		#region task handling
		/// <summary>
		/// Returns null for task types with no registered stat. Otherwise the task's progress reads
		/// the mapped statistic and its trigger fires when that statistic changes, which is why the
		/// invite and star paths call RefreshStat.
		/// </summary>
		public ITask CreateTask (string taskType, string[] param, float startCount, float startProgress, float target)
		{
			ITask task = null;
			if (_taskStats.ContainsKey (taskType)) {
				ITaskStat taskStat = _taskStats [taskType];
				task = new CountingTask (target, startCount, startProgress, new StatisticTaskProgress (_statistics, taskStat.StatField));
				task.AddTrigger (new StatisticChangedTrigger (_bus, taskStat.StatField));
			}
			return task;
		}

		/// <summary>
		/// Only "friendstar" and "friendinvite" get an action, which opens the friends window; any
		/// other type returns null.
		/// </summary>
		public ITaskAction CreateTaskAction (string taskType, string[] param)
		{
			Navigate action = null;
			ITaskAction baseAction = null;
			if (taskType == "friendstar" || taskType == "friendinvite") {	
				action = new Navigate (this, typeof(FriendsWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null, true);
			}
			if (action != null)
				baseAction = new NavigateTaskAction (action, _bus);
			return baseAction;
		}

		/// <summary>
		/// Leaves IconProvider unchanged for any other task type.
		/// </summary>
		public void CreateImageProvider (ITask iTask, string taskType, string[] param)
		{
			if (taskType == "friendstar") {
				iTask.IconProvider = new TaskIconImageProvider("freundschaftsstern01");
			}else if (taskType == "friendinvite") {
				iTask.IconProvider = new TaskIconImageProvider("icon_hands");
			}
		}

		private void InitTaskStats ()
		{
			// ToDictionary throws on a repeated task type, so each entry here needs a distinct
			// TaskType.
			_taskStats = new List<ITaskStat> { 
				new TaskStat("friendinvite", STATISTIC_FRIEND_INVITE),
				new TaskStat("friendstar", STATISTIC_FRIEND_STARS)
			}.ToDictionary(each => each.TaskType);
		}

		/// <summary>
		/// The first stat registered for a task type wins; later ones with the same type are
		/// ignored.
		/// </summary>
		public void AddTaskStat (ITaskStat stat)
		{
			if(!_taskStats.ContainsKey(stat.TaskType)){
				_taskStats.Add (stat.TaskType, stat);
			}
		}
		#endregion
	}
}
