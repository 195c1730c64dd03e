/*
 * Turns the three ignore-list calls of IgnoreService into events and error popups for the UI.
 * InitializeSelf attaches handlers to the service's call objects and DeInitializeSelf detaches
 * them, so results raise this manager's events only between those two calls. The public methods
 * only forward to the service. The handlers then raise an event, publish an error popup on the
 * message bus when the server reports failure, or just log when the call itself fails.
 */
using System;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Friends.Ignore
{
    public class IgnoreManager : InitializableService
    {
        /// <summary>
        /// The service is stored, but nothing is subscribed until InitializeSelf runs.
        /// </summary>
        public IgnoreManager(IMessageBus bus, IgnoreService ignoreService) : base(bus) { _ignoreService = ignoreService; }

        /// <summary>
        /// Each event is backed by a private delegate field so the handlers below can raise it.
        /// With no subscribers, a result is dropped.
        /// </summary>
        public event EventHandler<IgnoreEventArgs> OnGetIgnoresComplete
        {
            add { _onGetIgnoresComplete += value; }
            remove { _onGetIgnoresComplete -= value; }
        }

        public event EventHandler<IgnoreEventArgs> OnIgnoreUserComplete
        {
            add { _onIgnoreUserComplete += value; }
            remove { _onIgnoreUserComplete -= value; }
        }

        public event EventHandler<IgnoreEventArgs> OnRemoveIgnoredUserComplete
        {
            add { _onRemoveIgnoredUserComplete += value; }
            remove { _onRemoveIgnoredUserComplete -= value; }
        }

        #region Service Handling

        protected override void InitializeSelf()
        {
            _ignoreService.getIgnoredUsers.OnComplete += onGetIgnoresResult;
            _ignoreService.getIgnoredUsers.OnError += onGetIgnoresFault;
            _ignoreService.ignoreByName.OnComplete += onCreateIgnoreByUsernameResult;
            _ignoreService.ignoreByName.OnError += onCreateIgnoreByUsernameFault;
            _ignoreService.removeIgnore.OnComplete += onRemoveIgnoreResult;
            _ignoreService.removeIgnore.OnError += onRemoveIgnoreFault;
        }

        /// <summary>
        /// Each removal must match a subscription in InitializeSelf; otherwise that handler stays
        /// attached after deinitialization.
        /// </summary>
        protected override void DeInitializeSelf()
        {
            _ignoreService.getIgnoredUsers.OnComplete -= onGetIgnoresResult;
            _ignoreService.getIgnoredUsers.OnError -= onGetIgnoresFault;
            _ignoreService.ignoreByName.OnComplete -= onCreateIgnoreByUsernameResult;
            _ignoreService.ignoreByName.OnError -= onCreateIgnoreByUsernameFault;
            _ignoreService.removeIgnore.OnComplete -= onRemoveIgnoreResult;
            _ignoreService.removeIgnore.OnError -= onRemoveIgnoreFault;
        }

        public void getIgnores(int count, int offset)
        {
            _ignoreService.GetIgnoredUsers(count, offset);
        }

        void onGetIgnoresResult(GetIgnoredUsersResult response)
        {
            _onGetIgnoresComplete?.Invoke(this, new IgnoreEventArgs(response));
        }

        void onGetIgnoresFault(Core.WebServices.WebError error)
        {
            // Subscribers to OnGetIgnoresComplete get no call on failure; the error only reaches
            // the log.
            Logger.Log("[Friends]Load ignored users failed: " + error.message);
        }

        public void createIgnoreByUsername(string userName)
        {
            _ignoreService.IgnoreUser(userName);
        }

        void onCreateIgnoreByUsernameResult(IgnoreUserByNameResult response)
        {
            // A true success raises OnIgnoreUserComplete, so its args always carry success true.
            // On false, no event is raised and the popup shows the localized general error with
            // the server reason on a new line, as "<general_error text>\r\n<reason>".
            if (response.success)
            {
                _onIgnoreUserComplete?.Invoke(this, new IgnoreEventArgs()
                {
                    success = response.success,
                    reason = response.reason
                });
            }
            else
            {
                _bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, Loca.Get("general_error") + "\r\n" + response.reason));
            }
        }

        void onCreateIgnoreByUsernameFault(Core.WebServices.WebError error)
        {
            Logger.Log("[Friends]Ignore user failed: " + error.message);
        }

        public void removeIgnore(int userId)
        {
            _ignoreService.UnIgnoreUser(userId);
        }

        /// <summary>
        /// The result is a bare bool, so the failure popup has no reason line.
        /// </summary>
        void onRemoveIgnoreResult(bool response)
        {
            if (response)
            {
                _onRemoveIgnoredUserComplete?.Invoke(this, new IgnoreEventArgs()
                {
                    success = response
                });
            }
            else
            {
                _bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, Loca.Get("general_error")));
            }
        }

        void onRemoveIgnoreFault(Core.WebServices.WebError error)
        {
            Logger.Log("[Friends]Remove ignored user failed: " + error.message);
        }

        #endregion

        #region fields

        IgnoreService _ignoreService;

        // Ignore
        EventHandler<IgnoreEventArgs> _onGetIgnoresComplete;
        EventHandler<IgnoreEventArgs> _onIgnoreUserComplete;
        EventHandler<IgnoreEventArgs> _onRemoveIgnoredUserComplete;

        #endregion
    }
}
