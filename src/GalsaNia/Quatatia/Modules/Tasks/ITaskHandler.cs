/*
 * Handler that builds a task, a task action or an icon provider from a task type and its string
 * parameters.
 */
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using System;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public interface ITaskHandler
    {
        /// <summary>
        /// Unlike ITaskFactory.CreateTask, this takes the type and the parameters separately and
        /// also a target.
        /// </summary>
        ITask CreateTask(String taskType, String[] param, float startCount, float startProgress, float target);
    
        ITaskAction CreateTaskAction(String taskType, String[] param);
    
        void CreateImageProvider(ITask iTask, String taskType, String[] param);
    }
}
