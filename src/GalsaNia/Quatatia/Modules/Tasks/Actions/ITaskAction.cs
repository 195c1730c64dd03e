namespace GalsaNia.Quatatia.Modules.Tasks.Actions
{
    /// <summary>
    /// Interface for TaskAction. The TaskAction used when a user wants to leave a tutorial step to do something else.
    /// </summary>
    public interface ITaskAction
    {
        /// <summary>
        /// Runs the action chosen when the player leaves the tutorial step.
        /// </summary>
        void Do();
    }
}
