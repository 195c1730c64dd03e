/*
 * Payload-free bus message; subscribers learn only the sender passed to MessageBase.
 */
using GalsaNia.Core.Messages;


namespace GalsaNia.Quatatia.Modules.Tutorial.Messages
{
    public class TutorialsInitializedMessage : MessageBase
    {
        public TutorialsInitializedMessage(object sender) : base(sender)
        {
        }
    }
}
