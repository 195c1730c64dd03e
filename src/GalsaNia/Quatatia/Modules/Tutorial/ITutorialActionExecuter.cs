/*
 * Runs a TutorialFulfilledAction; executers are registered with ITutorialManager per
 * FulfilledActionType.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public interface ITutorialActionExecuter
    {
        void ExecuteAction(TutorialFulfilledAction action);
    }
}
