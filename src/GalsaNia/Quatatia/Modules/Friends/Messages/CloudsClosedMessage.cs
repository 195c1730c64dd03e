/*
 * Internal bus message that carries only its sender, with no payload.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
    internal class CloudsClosedMessage : MessageBase
    {
        public CloudsClosedMessage(object sender) : base(sender)
        {
        }
    }
}
