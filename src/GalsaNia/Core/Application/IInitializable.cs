using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Application
{
    /// <summary>
    /// Something the application initializer starts after login and stops on de-initialization.
    /// </summary>
    public interface IInitializable
    {
        InitPriority Priority { get; }

        bool IsInitialized { get; }

        /// <summary>
        /// Called at the start of every initialization phase.
        /// </summary>
        void InitPhase(InitPriority phase);

        void Initialize();

        void DeInitialize();
    }
}
