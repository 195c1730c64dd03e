using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Application
{
    /// <summary>
    /// Asks every service to tear down (before a restart of the session).
    /// </summary>
    public class DeInitializeApplicationMessage : MessageBase
    {
        public DeInitializeApplicationMessage(object sender) : base(sender)
        {
        }
    }
}
