/*
 * Polls the user service for server notifications on every simulation tick and on each level-up,
 * and turns the new ones into popups. getNotifications_OnComplete skips ids it has already seen
 * and passes each new notification to the handler registered for its type. It then sorts the
 * resulting popup messages by priority and publishes them on the bus. Marking a notification
 * fetched goes through the same service; an optional callback is kept by id and run once when the
 * service reports that id as done. The service event handlers are attached in InitializeSelf and
 * removed in DeInitializeSelf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;

namespace GalsaNia.Quatatia.Modules.Notifications {
    public class BackendNotificationManager : InitializableService, IBackendNotificationManager {
        /// <summary>
        /// Every id received so far; the list only grows, so a notification is processed at most
        /// once for each manager instance.
        /// </summary>
        private List<int> _knownIDs;
        private UserService _userService;
        private Dictionary<int, BackendNotificationHandler> _handlers;
        private Dictionary<int, NotificationFetchedHandler> _fetchedHandlers;

        public BackendNotificationManager(IMessageBus messageBus, UserService userService)
            : base(messageBus) {
            _bus = messageBus;
            _bus.Subscribe<SimTickMessage>(OnSimulationTick);
            _bus.Subscribe<LevelUp>(OnLevelUp);
            _userService = userService;
            _knownIDs = new List<int>();
        }

        public override InitPriority Priority { get { return InitPriority.Environment; } }

        #region public methods
        public void RefreshNotifications() {
            _userService.GetNotifications();
        }

        public void SetNotificationFetched(int id)
        {
            // Same as the overload with parameters, passing null for them.
            SetNotificationFetched(id, null);
        }

        public void SetNotificationFetched(int id, Dictionary<string, object> param) {
            _userService.SetNotificationFetched(id, param);
        }

        public void SetNotificationFetched(int id, Dictionary<string, object> param, NotificationFetchedHandler onFetched) {
            if (_fetchedHandlers == null)
                _fetchedHandlers = new Dictionary<int, NotificationFetchedHandler>();
            _userService.SetNotificationFetched(id, param);
            // Pending callbacks are keyed by id; calling again for an id that is still pending
            // makes Dictionary.Add throw ArgumentException, after the request has already been
            // sent.
            _fetchedHandlers.Add(id, onFetched);
        }
        #endregion
		#region protected methods

        protected override void InitializeSelf() {
            InitNotificationHandler();
            _userService.getNotifications.OnComplete += getNotifications_OnComplete;
            _userService.getNotifications.OnError += onError;
            _userService.setNotificationFetched.OnComplete += setNotificationFetched_OnComplete;
            _userService.setNotificationFetched.OnError += onError;
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf() {
            _userService.getNotifications.OnComplete -= getNotifications_OnComplete;
            _userService.getNotifications.OnError -= onError;
            _userService.setNotificationFetched.OnComplete -= setNotificationFetched_OnComplete;
            _userService.setNotificationFetched.OnError -= onError;
        }
		#endregion

        private void OnSimulationTick(SimTickMessage message) {
            RefreshNotifications();
        }

        private void OnLevelUp(LevelUp levelUp) {
            RefreshNotifications();
        }

        private void getNotifications_OnComplete (GetNotificationsResponse result) {
            Logger.Log("notifications received", LogLevel.Info);
            List<ShowPopupMessage> answer = new List<ShowPopupMessage>();
            foreach (VOBackendNotification not in result) {
                bool known = _knownIDs.Contains(not.Id);
                if (!known) {
                    // The id is marked known even when no handler exists for its type, so a
                    // handler added later never sees this notification.
                    _knownIDs.Add(not.Id);
                    // _handlers stays null until a handler has been registered, because it is created
                    // only by AddNotificationHandler.
                    if (_handlers != null && _handlers.Keys.Contains(not.Type)) {
                        Logger.Log("notificationtype: "+not.Type, LogLevel.Info);
                        // The registered handler turns the raw notification into the popup config.
                        answer.Add(new ShowPopupMessage(this, _handlers[not.Type](not)));
                        Logger.Log ("success", LogLevel.Info);
                    }
                }
            }
            answer.Sort(SortByPriority);
            foreach (ShowPopupMessage show in answer) {
                _bus.Publish<ShowPopupMessage>(show);
            }
        }

        private int SortByPriority(ShowPopupMessage a, ShowPopupMessage b) {
            // Comparing b with a gives descending order: priorities 1, 3 and 2 come out as 3, 2,
            // 1. List.Sort is not stable, so equal priorities keep no fixed order.
            return b.Data.Priority.CompareTo(a.Data.Priority);
        }

        /// <summary>
        /// The service returns the fetched id; its callback runs once and is then removed, and an
        /// id without a callback is ignored.
        /// </summary>
        private void setNotificationFetched_OnComplete(int result) {
            if (_fetchedHandlers != null&& _fetchedHandlers.ContainsKey(result)) {
                _fetchedHandlers[result]();
                _fetchedHandlers.Remove(result);
            }
        }

        
        private void onError(WebError error) {
            Logger.Log("Error in NotificationManager: " + error.message, LogLevel.Error);
        }

        private void InitNotificationHandler () {
        }

        public void AddNotificationHandler (int type, BackendNotificationHandler handler) {
            if (_handlers == null)
                _handlers = new Dictionary<int, BackendNotificationHandler>();
            // The indexer replaces any handler already registered for this type.
            _handlers[type] = handler;
        }
    }

    

}
