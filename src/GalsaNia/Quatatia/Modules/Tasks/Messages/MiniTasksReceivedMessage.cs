/*
 * Bus message with only a sender and no payload data.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Messages
{
    public class MiniTasksReceivedMessage : MessageBase
    {
        public MiniTasksReceivedMessage(object sender)
            : base(sender)
        {
         
        }
    }
}
