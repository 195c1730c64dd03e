/*
 * Backend notification data extended with the id of an invite.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendInviteNotificationData : BackendNotificationData
    {
        public int InviteId { get; set; }
    }
}
