/*
 * Creates tasks from a task string with a start count and progress, or as already finished, and
 * registers ITaskHandler objects.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public interface ITaskFactory
    {
        ITask CreateTask(String task, float startCount, float startProgress);
        ITask CreateFinishedTask(String task);
        void RegisterTaskHandler(ITaskHandler handler);
    }
}
