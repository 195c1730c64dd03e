/*
 * Carries the gifts and the ContentTitle heading text shown by FriendGiftReceivedNotification.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Notifications;

namespace Galsania.Quatatia.Modules.Friends.Scripts
{
	public class FriendGiftReceivedNotificationData : BackendNotificationData
	{
		public IEnumerable<FriendGift> Gifts { get; set; }
		public string ContentTitle { get; set; }
	}
}
