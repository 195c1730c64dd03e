/*
 * Contract for a shown notification that carries data and a delay, takes buttons and can be
 * closed.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public interface INotification
    {
        float Delay { get; }
        void SetData(INotificationData data);
        INotificationData GetData();
        void Close();
        void AddButtons(IEnumerable<NotificationButton> buttons);
    }
}
