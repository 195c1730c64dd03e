/*
 * Friend message value object whose correspondent depends on the box it sits in.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class VOMessage : IFriendMessage
    {
        public int Id { get; set; }

        public string Sender { get; set; }

        public FriendMessageState Type { get; set; }

        public DateTime Created { get; set; }

        public string Title { get; set; }

        public string Data { get; set; }

        public string Receiver { get; set; }

        public MessageBoxType MessageBox { get; set; }

        /// <summary>
        /// In the inbox the other party is the sender; in any other box it is the receiver.
        /// </summary>
        public string Correspondent
        {
            get
            {
                return MessageBox == MessageBoxType.Inbox
                    ? Sender : Receiver;
            }
        }
    }
}
