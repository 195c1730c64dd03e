/*
 * Queues requests to the remote "friends" service for invites, the friend list, notes, stars, job
 * logs and the in-game message box. The constructor builds one readonly call object per remote
 * method. Every wrapper method then follows the same three steps: it asks RemoteServices for an
 * empty message, lets the matching call object write the arguments into it, and queues it with
 * that call object. No wrapper returns a result; responses arrive later on the call object's
 * OnComplete and OnError events, so consumers subscribe to the public fields, as IgnoreManager
 * does for IgnoreService.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.Friends.Ignore;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendsService : BaseService 
    {
        /// <summary>
        /// Each field is one remote method with its typed result. The fields are readonly, so
        /// handlers subscribed to a field's events stay attached for the service's whole life.
        /// Every response of that method, whichever code queued the request, is raised on that same
        /// object.
        /// </summary>
        public readonly UpJsonCall<ValidateInviteResult> validateInvite;
        public readonly UpJsonCall<bool> createInviteByUsername;
        public readonly UpJsonCall<SendInviteMailResult> sendInviteMail;
        public readonly UpJsonCall<AcceptInviteResult> acceptInvite;
        public readonly UpJsonCall<bool> declineInvite;
        public readonly UpJsonCall<UpdateNoteResult> updateNote;
        public readonly UpJsonCall<float> getStars;
        public readonly UpJsonCall<GetFriendsResult> getFriends;
        public readonly UpJsonCall<UpdateFriendNoteResult> updateFriendNote;
        public readonly UpJsonCall<JobDoneResult> guildJobDone;
        public readonly UpJsonCall<JobDoneResult> jobDone;
        public readonly UpJsonCall<bool> removeFriend;
        public readonly UpJsonCall<GetMessagesResult> getMessages;
        public readonly UpJsonCall<GetOutboxMessagesResult> getOutboxMessages;
        public readonly UpJsonCall<int> getUnreadMessageCount;
        public readonly UpJsonCall<VOMessage> getMessage;
        public readonly UpJsonCall<int> deleteMessage;
        public readonly UpJsonCall<int[]> deleteMessages;
        public readonly UpJsonCall<List<VOFriendStarLogEntry>> getFriendJobs;
        public readonly UpJsonCall<CreateMessageResult> createMessage;
        public readonly UpJsonCall<CreateMessageResult> createMultiMessage;
        public readonly UpJsonCall<GetFriendSuggestionsResult> getFriendSuggestions;

        /// <summary>
        /// The second base argument names the remote service. Each call object is bound to this
        /// instance and to the remote method string given here.
        /// </summary>
        public FriendsService(IRemoteServices remoting) : base(remoting, "friends")
        {
            validateInvite = new UpJsonCall<ValidateInviteResult>(this, "validateInvite");
            createInviteByUsername = new UpJsonCall<bool>(this, "createInviteByUsername");
            sendInviteMail = new UpJsonCall<SendInviteMailResult>(this, "sendInviteMail");
            acceptInvite = new UpJsonCall<AcceptInviteResult>(this, "acceptInvite");
            declineInvite = new UpJsonCall<bool>(this, "declineInvite");
            getStars = new UpJsonCall<float>(this, "getStars");
            getFriends = new UpJsonCall<GetFriendsResult>(this, "getFriends");
            updateFriendNote = new UpJsonCall<UpdateFriendNoteResult>(this, "updateFriendNote");
            guildJobDone = new UpJsonCall<JobDoneResult>(this, "guildJobDone");
            jobDone = new UpJsonCall<JobDoneResult>(this, "jobDone");
            removeFriend = new UpJsonCall<bool>(this, "removeFriend");
            getMessages = new UpJsonCall<GetMessagesResult>(this, "getMessages");
            getOutboxMessages = new UpJsonCall<GetOutboxMessagesResult>(this, "getOutboxMessages");
            getUnreadMessageCount = new UpJsonCall<int>(this, "getUnreadMessageCount");
            getMessage = new UpJsonCall<VOMessage>(this, "getMessage");
            deleteMessage = new UpJsonCall<int>(this, "deleteMessage");
            deleteMessages = new UpJsonCall<int[]>(this, "deleteMessages");
            // Field and remote name differ here: requests go to "getFriendJobsLog", so search by
            // that string when tracing traffic.
            getFriendJobs = new UpJsonCall<List<VOFriendStarLogEntry>>(this, "getFriendJobsLog");
            updateNote = new UpJsonCall<UpdateNoteResult>(this, "updateNote");
            createMessage = new UpJsonCall<CreateMessageResult>(this, "createMessage");
            createMultiMessage = new UpJsonCall<CreateMessageResult>(this, "createMultiMessage");
            getFriendSuggestions = new UpJsonCall<GetFriendSuggestionsResult>(this, "getFriendSuggestions");
        }

        /// <summary>
        /// Sends the friend id as the only argument; the List of star log entries arrives on
        /// getFriendJobs.OnComplete.
        /// </summary>
        public void GetFriendJobs(int friendId)
        {
            var msg = RemoteServices.CreateMessage();
            // PrepareMessage fills the message before QueueMessage hands it on; every wrapper
            // below keeps this prepare-then-queue order.
            getFriendJobs.PrepareMessage(msg, friendId);
            RemoteServices.QueueMessage(getFriendJobs, msg);
        }

        /// <summary>
        /// count and offset are written in that order, with no check here. Swapping them at a call
        /// site sends the values in the other positions, and zero or negative values pass through
        /// unchanged.
        /// </summary>
        public void GetFriends(int count, int offset)
        {
            var msg = RemoteServices.CreateMessage();
            getFriends.PrepareMessage(msg, count, offset);
            RemoteServices.QueueMessage(getFriends, msg);
        }

        public void GetFriendSuggestions()
        {
            var msg = RemoteServices.CreateMessage();
            getFriendSuggestions.PrepareMessage(msg);
            RemoteServices.QueueMessage(getFriendSuggestions, msg);
        }
        
        /// <summary>
        /// The result is typed float, and StarsChangedMessage carries the same type.
        /// </summary>
        public void GetStars()
        {
            var msg = RemoteServices.CreateMessage();
            getStars.PrepareMessage(msg);
            RemoteServices.QueueMessage(getStars, msg);
        }

        /// <summary>
        /// The name is sent unchanged; null or empty strings are not filtered before queuing.
        /// </summary>
        public void ValidateInvite(string name)
        {
            var msg = RemoteServices.CreateMessage();
            validateInvite.PrepareMessage(msg, name);
            RemoteServices.QueueMessage(validateInvite, msg);
        }

        /// <summary>
        /// The result is only a bool, so unlike ValidateInvite there is no result object to
        /// inspect.
        /// </summary>
        public void CreateInviteByUsername(string name)
        {
            var msg = RemoteServices.CreateMessage();
            createInviteByUsername.PrepareMessage(msg, name);
            RemoteServices.QueueMessage(createInviteByUsername, msg);
        }

        public void RemoveFriend(int id)
        {
            var msg = RemoteServices.CreateMessage();
            removeFriend.PrepareMessage(msg, id);
            RemoteServices.QueueMessage(removeFriend, msg);
        }

        /// <summary>
        /// AcceptInvite and DeclineInvite send the same invite id but report on different call
        /// objects, so a listener on one never sees the other's outcome.
        /// </summary>
        public void AcceptInvite(int inviteId)
        {
            var msg = RemoteServices.CreateMessage();
            acceptInvite.PrepareMessage(msg, inviteId);
            RemoteServices.QueueMessage(acceptInvite, msg);
        }

        public void DeclineInvite(int inviteId)
        {
            var msg = RemoteServices.CreateMessage();
            declineInvite.PrepareMessage(msg, inviteId);
            RemoteServices.QueueMessage(declineInvite, msg);
        }

        /// <summary>
        /// Inbox and outbox paging share the count, offset layout but use separate call objects and
        /// result types.
        /// </summary>
        public void GetMessages(int count, int offset)
        {
            var msg = RemoteServices.CreateMessage();
            getMessages.PrepareMessage(msg, count, offset);
            RemoteServices.QueueMessage(getMessages, msg);
        }

        public void GetOutboxMessages(int count, int offset)
        {
            var msg = RemoteServices.CreateMessage();
            getOutboxMessages.PrepareMessage(msg, count, offset);
            RemoteServices.QueueMessage(getOutboxMessages, msg);
        }

        /// <summary>
        /// The recipient is sent as a string here, whereas CreateMultiMessage takes numeric ids.
        /// Subject and text are passed unchecked.
        /// </summary>
        public void CreateMessage(string recipient, string subject, string text)
        {
            var msg = RemoteServices.CreateMessage();
            createMessage.PrepareMessage(msg, recipient, subject, text);
            RemoteServices.QueueMessage(createMessage, msg);
        }

        /// <summary>
        /// Completion is reported on createMultiMessage's events. Both calls return CreateMessageResult.
        /// </summary>
        public void CreateMultiMessage(int[] recipients, string subject, string text)
        {
            // An empty recipients array is still queued; nothing here rejects it.
            var msg = RemoteServices.CreateMessage();
            createMultiMessage.PrepareMessage(msg, recipients, subject, text);
            RemoteServices.QueueMessage(createMultiMessage, msg);
        }

        /// <summary>
        /// A single delete answers with an int, while DeleteMessages answers with an int array.
        /// FriendMessageDeletedMessage has a property for each shape.
        /// </summary>
        public void DeleteMessage(int messageId)
        {
            var msg = RemoteServices.CreateMessage();
            deleteMessage.PrepareMessage(msg, messageId);
            RemoteServices.QueueMessage(deleteMessage, msg);
        }

        public void GetMessage(int messageId)
        {
            var msg = RemoteServices.CreateMessage();
            getMessage.PrepareMessage(msg, messageId);
            RemoteServices.QueueMessage(getMessage, msg);
        }

        /// <summary>
        /// This goes to the "updateNote" method with the friend id first and the note second.
        /// updateFriendNote is a separate call object with its own result type.
        /// </summary>
        public void UpdateNote(int friendId, string note)
        {
            var msg = RemoteServices.CreateMessage();
            updateNote.PrepareMessage(msg, friendId, note);
            RemoteServices.QueueMessage(updateNote, msg);
        }

        public void JobDone(int userId, int jobDoneCount)
        {
            var msg = RemoteServices.CreateMessage();
            // Four arguments are sent: the user id, two fixed zeros and the count. Every JobDone
            // request therefore has 0 in the second and third positions.
            jobDone.PrepareMessage(msg, userId, 0, 0, jobDoneCount);
            RemoteServices.QueueMessage(jobDone, msg);
        }

        /// <summary>
        /// This method is internal, as is GetUnreadMessageCount, so only code in the same assembly
        /// can delete in bulk or ask for the unread count.
        /// </summary>
        internal void DeleteMessages(int[] messageIds)
        {
            var msg = RemoteServices.CreateMessage();
            deleteMessages.PrepareMessage(msg, messageIds);
            RemoteServices.QueueMessage(deleteMessages, msg);
        }

        internal void GetUnreadMessageCount()
        {
            var msg = RemoteServices.CreateMessage();
            getUnreadMessageCount.PrepareMessage(msg);
            RemoteServices.QueueMessage(getUnreadMessageCount, msg);
        }
    }
}
