/*
 * Payload-free bus message from LogManager; receivers read the cached notifications through
 * LogManager.GetEntries.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.SystemLog.Messages
{
    public class SystemNotificationsReceivedMessage : MessageBase
    {
        public SystemNotificationsReceivedMessage(object sender)
            : base(sender)
        {
        }
    }
}
