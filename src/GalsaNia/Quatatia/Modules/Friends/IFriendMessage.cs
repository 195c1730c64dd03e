/*
 * Contract for a friend message with sender, receiver, title, body data, a state and the message
 * box it belongs to.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public interface IFriendMessage
    {
        DateTime Created { get; set; }
        string Data { get; set; }
        int Id { get; set; }
        string Receiver { get; set; }
        string Sender { get; set; }
        string Title { get; set; }
        FriendMessageState Type { get; set; }
        MessageBoxType MessageBox { get; set; }
        /// <summary>
        /// Correspondent has only a getter, so it cannot be set directly.
        /// </summary>
        string Correspondent { get; }
    }
}
