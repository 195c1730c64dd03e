/*
 * Bus message carrying a user mini-task and its sender; Task is fixed at construction and
 * read-only afterwards.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Messages
{
    public class MiniTaskDoneMessage : MessageBase
    {
        public MiniTaskDoneMessage(object sender, IUserMiniTask task)
            : base(sender)
        {
            this.Task = task;
        }

        public IUserMiniTask Task { get; private set; }
    }
}
