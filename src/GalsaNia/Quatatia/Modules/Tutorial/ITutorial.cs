/*
 * Declares five tutorial event delegates that share the sender and TutorialEventArgs shape. It
 * also declares a tutorial contract with a current step, fulfilled and paused flags, a type,
 * fulfilled actions, and calls to activate and de-initialize it.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public delegate void TutorialProgressed(object sender, TutorialEventArgs args);
    public delegate void TutorialTextChanged(object sender, TutorialEventArgs args);
    public delegate void TutorialStepFulfilled(object sender, TutorialEventArgs args);
    public delegate void TutorialStepProgressed(object sender, TutorialEventArgs args);
    public delegate void TutorialFinished(object sender, TutorialEventArgs args);

    public interface ITutorial
    {
        event TutorialProgressed OnProgress;
        event TutorialStepFulfilled OnStepFulfilled;
        event TutorialStepProgressed OnStepProgressed;
        event TutorialTextChanged OnTextChanged;
        event TutorialFinished OnFinish;

        TutorialStep CurrentStep { get; }

        bool Fulfilled { get; }

        bool Paused { get; }

        TutorialType Type { get; }

        /// <summary>
        /// FulfilledActions has no setter; SetFulfilledActions is the only member here that takes
        /// actions.
        /// </summary>
        IEnumerable<TutorialFulfilledAction> FulfilledActions { get; }

        void Activate();

        void SetFulfilledActions(IEnumerable<TutorialFulfilledAction> actions);

        /// <summary>
        /// Steps have no property setter; SetTutorialSteps is the only member here that takes them.
        /// </summary>
        void SetTutorialSteps(IEnumerable<TutorialStep> tutorialSteps);

        void DeInitialize();
    }
}
