/*
 * Contract for backend notifications. Handlers are registered per integer type, notifications are
 * refreshed, and each one is marked fetched by id, optionally with parameters and a callback.
 */
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Notifications;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public interface IBackendNotificationManager 
    {
		/// <summary>
		/// The handler is a BackendNotificationHandler, which maps a VOBackendNotification to a
		/// NotificationConfig.
		/// </summary>
		void AddNotificationHandler (int type, BackendNotificationHandler handler);
		void RefreshNotifications ();
		void SetNotificationFetched (int id);
        void SetNotificationFetched(int id, Dictionary<string, object> param);
        void SetNotificationFetched(int id, Dictionary<string, object> param, NotificationFetchedHandler onFetched);
    }
}
