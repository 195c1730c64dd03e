/*
 * Delegates for notifications: a parameterless callback for when fetching completes, and a handler
 * that maps a backend notification to a NotificationConfig.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;

namespace GalsaNia.Quatatia.Modules.Notifications
{
	public delegate void NotificationFetchedHandler ();

    public delegate NotificationConfig BackendNotificationHandler(VOBackendNotification notification);
}
