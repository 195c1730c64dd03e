/*
 * Holds the three cards for FriendCardSelectNotification. SelectedCard is revealed at the clicked
 * spot and added to the collection; the other two are only shown.
 */
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
	public class FriendCardSelectNotificationData : BackendNotificationData
	{
		public ICard SelectedCard
		{
			get;
			set;
		}

		public ICard SecondCard
		{
			get;
			set;
		}

		public ICard ThirdCard
		{
			get;
			set;
		}
	}
}
