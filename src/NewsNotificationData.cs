/*
 * Data for a NewsPopup, filled by NewsManager from a backend notification; ShowWhenWindowOpen
 * always reports true.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;

public class NewsNotificationData : INotificationData
{
	public string BackgroundUrl { get; set; }
	
	public int CardId { get; set; }
	
	public string Content { get; set; }
	
	public int NotificationId { get; set; }
	
	public PopupPriority Priority { get; set; }
	
	public bool ShowCloseButton { get; set; }
	
	public bool ShowInForeignPark { get; set; }
	
	public string Title { get; set; }

	public bool ShowWhenWindowOpen
	{
		get { return true; }
	}
}
