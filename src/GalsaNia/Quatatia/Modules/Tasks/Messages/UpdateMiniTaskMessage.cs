/*
 * Bus message carrying a user mini-task with its sender; Task is set once in the constructor.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Messages
{
    public class UpdateMiniTaskMessage : MessageBase
    {
        public UpdateMiniTaskMessage(object sender, IUserMiniTask task)
            : base(sender)
        {
            this.Task = task;
        }

        public IUserMiniTask Task { get; private set; }
    }
}
