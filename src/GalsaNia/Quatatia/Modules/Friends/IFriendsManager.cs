/*
 * Declares the message-box and invite-validation states and the friends manager contract. The
 * manager covers refreshing friends and stars, invites, inbox and outbox messages, notes, visits
 * and star logs. Every member but GetVisitingFriend returns void, so results do not come back to
 * callers as return values.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public enum MessageBoxType
    {
        Inbox,
        Outbox,
        /// <summary>
        /// None is a third value beside Inbox and Outbox.
        /// </summary>
        None
    }

    public enum ValidateInviteState
    {
        New,
        Email,
        Unknown,
        User,
        Accepted,
        Deleted,
        Amount,
        Occupied,
        Blocked,
        ConnectionError,
        Invite,
        Friendfeature
    }

    public interface IFriendsManager
    {
        void RefreshFriends();
        void RefreshStars();
        void OpenFriendInvite();
        void RemoveFriend(int id);
        /// <summary>
        /// The inbox is paged by this offset call and also has an argument-free GetInboxMessages,
        /// while the outbox has only a count-and-offset call.
        /// </summary>
        void GetOffsettedInboxMessages(int count, int offset);
        void GetOutboxMessages(int count, int offset);
        void SendMessage(string recipient, string subject, string content);
		/// <summary>
		/// Overload that addresses several recipients by integer id instead of one recipient
		/// string.
		/// </summary>
		void SendMessage(int[] recipients, string subject, string content);
        void DeleteMessage(int messageId);
		/// <summary>
		/// Batch form of DeleteMessage taking an array of message ids.
		/// </summary>
		void DeleteMessages(int[] messageIds);
        void GetMessage(int messageId);
        void UpdateNote(int id, string note);
		void VisitFriend(IFriend iFriend);
        /// <summary>
        /// Refreshes Friend with movement log data, Friend with Movementlog Information is passed by IUISubject
        /// </summary>
        void GetFriendStarLogJobs(IFriend friend);
		IFriendsUiSubject GetVisitingFriend();
        void ValidateInvite(string name);
        void GetInboxMessages();
        /// <summary>
        /// Receives the INotification that was closed.
        /// </summary>
        void OnInviteClosed(INotification notification);
    }
}
