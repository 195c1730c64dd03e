/*
 * Bus message with only a sender; no constructor argument sets Task, so it reads null.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Messages
{
    public class RegisterTaskHandlerMessage : MessageBase
    {
        public RegisterTaskHandlerMessage(object sender)
            : base(sender)
        {
        }

        public IUserMiniTask Task { get; private set; }
    }
}
