/*
 * Non-generic popup base in the global namespace, with its data type fixed to INotificationData.
 */
using GalsaNia.Quatatia.Modules.Notifications;

public abstract class AbstractNotification : AbstractNotification<INotificationData>
{
}
