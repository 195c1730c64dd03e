/*
 * Carries the card to sell and the usual notification fields to SellCardNotification;
 * ShowWhenWindowOpen always returns true.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Cards
{
	public class SellCardNotificationData : INotificationData
	{
	    public string Title { get; set; }
	    public string Content { get; set; }
	    public ICard Card { get; set; }
	    public PopupPriority Priority { get; set; }
        public bool ShowInForeignPark { get; set; }
        public bool ShowWhenWindowOpen { get { return true; } }
	}
}
