/*
 * Tutorial manager that reports initialization and in-tutorial state, registers action executers
 * per action type, and updates server progress. It also re-registers the tutorial user with login
 * and returns a tutorial by type.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public interface ITutorialManager
    {
        bool TutorialsInitialized { get; }

        bool InTutorial { get; }

        void RegisterActionExecuter(ITutorialActionExecuter executer, FulfilledActionType action);

        void DeregisterActionExecuter(ITutorialActionExecuter executer, FulfilledActionType action);

        void UpdateServerProgressEntry(ProgressEntry entry);

        void ReregisterTutorialUserAndLogin();

        /// <summary>
        /// The parameter is named TutorialType, the same as its type.
        /// </summary>
        ITutorial GetTutorial(TutorialType TutorialType);
    }
}
