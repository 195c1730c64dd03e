using GalsaNia.Quatatia.Modules.Notifications;
using System.Collections.Generic;

/// <summary>
/// Data contained in a BonusActionNotification
/// </summary>
public class BonusActionNotificationData : INotificationData
{

    /// <summary>
    /// Title
    /// </summary>
    public string Title
    {
        get;
        set;
    }

    /// <summary>
    /// Text
    /// </summary>
    public string Content
    {
        get;
        set;
    }

    /// <summary>
    /// Priority
    /// </summary>
    public PopupPriority Priority
    {
        get;
        set;
    }

    /// <summary>
    /// Always true for this notification type; it has no setter.
    /// </summary>
    public bool ShowWhenWindowOpen
    {
        get { return true; }
    }

    public bool ShowInForeignPark
    {
        get; set;
    }

    /// <summary>
    /// List containing the ids of all cards to display
    /// </summary>
    public List<int> Cards
    {
        get;
        set;
    }

    public NotificationDelegate ClickDelegate
    {
        get;
        set;
    }
}
