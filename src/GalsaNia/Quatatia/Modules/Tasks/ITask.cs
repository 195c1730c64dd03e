using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using System;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    /// <summary>
    /// The Callback called for task progress.
    /// </summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="args">Arguments</param>
    public delegate void TaskProgress(object sender, TaskEventArgs args);

    /// <summary>
    /// The callback, the task has been fulfilled.
    /// </summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="args">Arguments</param>
    public delegate void TaskFullfilled(object sender, TaskEventArgs args);

    /// <summary>
    /// A task that tracks progress toward a target and raises events on progress and completion.
    /// </summary>
    public interface ITask
    {
        event TaskProgress OnTaskProgress;

        event TaskFullfilled OnTaskFullfilled;

        /// <summary>
        /// Adds a game event trigger.
        /// </summary>
        /// <param name="trigger">Trigger</param>
        void AddTrigger(ITaskTrigger trigger);

        /// <summary>
        /// Sets the task to 100% Progress
        /// </summary>
        void Done();

        /// <summary>
        /// Sets progress to the given value; it is not added to the current progress.
        /// </summary>
        void UpdateProgress(float newProgress);

        void DoAction();

        string TaskString { get; set; }

        DoTaskAction Action { get; set; }

        float CurrentProgress { get; }

        String ProgressText { get; }

        /// <summary>
        /// IsFinished and ProgressPercent are both measured against this target.
        /// </summary>
        float Target { get; }

        bool IsFinished { get; }

        /// <summary>
        /// Progress against the target, for example 3 of 4 feedings gives 0.75 or 75 percent.
        /// </summary>
        float ProgressPercent { get; }

        TaskIconProvider.ITaskIconProvider IconProvider { get; set; }
    }
}
