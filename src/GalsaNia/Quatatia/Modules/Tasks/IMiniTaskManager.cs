/*
 * Defines a callback that takes an ITask, and a manager that lists user mini tasks and finds the
 * achievement for one.
 */
using GalsaNia.Quatatia.Modules.Achievements;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    /// <summary>
    /// DoTaskAction is the type of ITask.Action.
    /// </summary>
    public delegate void DoTaskAction(ITask task);

    public interface IMiniTaskManager
    {
        IEnumerable<IUserMiniTask> GetUserTasks();

        IUserAchievement GetAchievementForMiniTask(IUserMiniTask miniTask);
    }
}
