/*
 * Lists user story sub-tasks and unlocked tasks, reports whether new story tasks exist, and marks
 * one story task as read by id.
 */
using GalsaNia.Quatatia.Modules.StoryTasks;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.StoryTasks
{
    public interface IStoryTaskManager
    {
        IEnumerable<VOUserStorySubTask> GetUserStorySubTasks();
        IEnumerable<StoryTaskInfo> GetUnlockedTasks();
        bool HasNewStoryTasks();
        void StoryTaskRead(int storyTaskId);
    }
}
