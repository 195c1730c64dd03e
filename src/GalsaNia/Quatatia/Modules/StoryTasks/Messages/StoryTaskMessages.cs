/*
 * Message-bus payloads for story task events: a task done, a task read by id, the full list
 * received, and a single task received. Each records its sender through MessageBase and exposes
 * its data through read-only properties set in the constructor.
 */
using GalsaNia.Core.Messages;
using System;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Messages {
    public class StoryTaskDoneMessage : MessageBase {
        public StoryTaskDoneMessage(object sender, IStoryTask task) : base(sender) {
            Task = task;
        }

        public IStoryTask Task { get; private set; }
    }

    public class StoryTaskReadMessage : MessageBase{
        public StoryTaskReadMessage(object sender, int taskId) : base (sender){
            TaskId = taskId;
        }
        public int TaskId { get; private set; }
    }

    public class StoryTasksReceivedMessage : MessageBase{
        public StoryTasksReceivedMessage(Object sender) : base(sender) { }
    }

    public class StoryTaskReceivedMessage : MessageBase{
        public StoryTaskReceivedMessage(object sender, IStoryTask task) : base(sender) {
            Task = task;
        }

        public IStoryTask Task { get; private set; }
    }
}
