/*
 * Notification data that adds a sequence of friend suggestions to the standard title and content.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Notifications;

namespace Galsania.Quatatia.Modules.Friends.Scripts
{
    public class FriendSuggestionsNotificationData : StandardNotificationData
    {
        public IEnumerable<VOFriendSuggestion> FriendSuggestions { get; set; }
    }
}
