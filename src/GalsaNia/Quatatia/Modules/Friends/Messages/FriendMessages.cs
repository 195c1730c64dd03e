/*
 * Defines the message-bus messages for friend, note, star and message-box changes, each carrying
 * its sender plus the data of that change. Also holds a view model for one row of the mass-mail
 * friend list.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Friends.Backend;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
    public class FriendInvitedMessage : MessageBase 
    {
        public FriendInvitedMessage(object sender) : base(sender) {}
    }

    public class FriendMessageCreatedMessage : MessageBase
    {
        public FriendMessageCreatedMessage(object sender, CreateMessageResult result)
            : base(sender)
        {
            Result = result;
        }

        public CreateMessageResult Result { get; private set; }
    }

    public class FriendMessageDeletedMessage : MessageBase
    {
        public FriendMessageDeletedMessage(object sender)
            : base(sender)
        {
        }

        /// <summary>
        /// Either MessageId or MessageIds is set after construction, matching the single and bulk
        /// delete calls; the constructor sets neither.
        /// </summary>
        public int MessageId { get; set; }
        public int[] MessageIds { get; set; }
	}

    public class FriendMessageReceivedMessage : MessageBase 
    {
        public FriendMessageReceivedMessage(object sender, IFriendMessage message)
            : base(sender)
        {
            Message = message;
        }

        public IFriendMessage Message { get; private set; } }

    public class FriendMessagesChangedMessage : MessageBase
    {
        /// <summary>
        /// Offset and Total place this page within the whole box. Unlike Messages and Type, both
        /// stay publicly settable after construction.
        /// </summary>
        public FriendMessagesChangedMessage(object sender, IEnumerable<IFriendMessage> messages, MessageBoxType type, int offset, int total)
            : base(sender)
        {
            Messages = messages;
            Type = type;
            Offset = offset;
            Total = total;
        }

        public IEnumerable<IFriendMessage> Messages { get; private set; }
        public MessageBoxType Type { get; private set; }
        public int Offset { get; set; }
        public int Total { get; set; }
    }

    public class FriendMessagesCountedMessage : MessageBase 
    {
        public int Count;

        public FriendMessagesCountedMessage(object sender, int count) : base(sender) 
        {
            Count = count;
        }
    }

    public class FriendNoteChangedMessage : MessageBase 
	{
        public FriendNoteChangedMessage(object sender) : base(sender)
        {
        }
    }

    public class FriendRemovedMessage : MessageBase
    {
        public FriendRemovedMessage(object sender) : base(sender)
        {
        }
	}

    public class FriendStarLogEntriesChangedMessage : MessageBase
    {
        /// <summary>
        /// These entries are an array here, while FriendsService.getFriendJobs returns a List of
        /// the same entry type.
        /// </summary>
        public VOFriendStarLogEntry[] Entries;

        public FriendStarLogEntriesChangedMessage(object sender, VOFriendStarLogEntry[] entries) : base(sender)
        {
            Entries = entries;
        }
    }

    public class FriendsChangedMessage : MessageBase
    {
        public FriendsChangedMessage(object sender, IEnumerable<IFriend> friends, int total, int handleAllFriendsCount)
            : base(sender)
        {
            Friends = friends;
            Total = total;
            HandleAllFriendsCount = handleAllFriendsCount;
        }

        public IEnumerable<IFriend> Friends { get; private set; }
        public int Total { get; private set; }
        public int HandleAllFriendsCount { get; private set; }
    }

    public class MassMailFriendViewModel : ViewModelBehavior 
    {
        public UIToggle State;
        public UILabel Name;
        public UIWidget Active;
        public UIWidget Inactive;

        IFriend _friend;
        public IFriend MassMailFriend
        {
            get { return _friend; }
            set { _friend = value; Refresh(); }
        }

        /// <summary>
        /// Refreshing on awake shows the inactive state for a row whose friend was never set.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            Refresh();
        }

        /// <summary>
        /// Name, Active and Inactive must be assigned, since none is null-checked. With no friend,
        /// only the widgets switch and the Name text keeps its old value.
        /// </summary>
        void Refresh()
        {
            if (_friend != null)
            {
                Name.text = _friend.Name;
                Active.gameObject.SetActive(true);
                Inactive.gameObject.SetActive(false);
            }
            else
            {
                Active.gameObject.SetActive(false);
                Inactive.gameObject.SetActive(true);
            }
        }
    }

    public class StarsChangedMessage : MessageBase 
    {
        public StarsChangedMessage(object sender, float stars): base(sender)
        {
            Stars = stars;
        }

        /// <summary>
        /// Float, matching the result type of FriendsService.getStars.
        /// </summary>
        public float Stars { get; private set; }
    }
}
