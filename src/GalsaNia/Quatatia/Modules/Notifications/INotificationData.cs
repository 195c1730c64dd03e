/*
 * Data behind a notification: title, content, popup priority, and flags for foreign parks and open
 * windows.
 */
namespace GalsaNia.Quatatia.Modules.Notifications
{
    public interface INotificationData
    {
        string Title { get; set; }
        string Content { get; set; }
        PopupPriority Priority { get; set; }
        bool ShowInForeignPark { get; set; }
        /// <summary>
        /// ShowWhenWindowOpen has only a getter, unlike ShowInForeignPark.
        /// </summary>
        bool ShowWhenWindowOpen { get; }
    }
}
