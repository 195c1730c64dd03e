/*
 * Text popup message on StandardNotification with a title, icon and buttons chosen by the caller,
 * always flagged to show in foreign parks.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages
{
	public class ShowTextMessage : ShowPopupMessage
	{
        /// <summary>
        /// A null buttons array becomes a single localized OK button; an empty array is kept, which
        /// gives a popup without buttons.
        /// </summary>
        public ShowTextMessage(object sender, string text, string title, string icon, NotificationButton[] buttons = null)
            : base(sender,
                new NotificationConfig(typeof(StandardNotification),
                                        buttons == null ? new NotificationButton[1]{ new NotificationButton( Loca.Get( "alert_button_ok" ) ) } : buttons,
                                        new StandardNotificationData(){ Title = title, Content = text, Icon = icon, ShowInForeignPark = true } ))
        {
        }
	}
}
