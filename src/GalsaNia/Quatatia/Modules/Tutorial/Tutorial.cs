/*
 * Runs a tutorial as a sequence of steps ordered by their Step value. Activate, called after
 * SetTutorialSteps, subscribes to the first unfulfilled step and activates it, and each time that
 * step reports fulfilled the next unfulfilled one takes its place. When none is left, the tutorial
 * marks itself fulfilled and raises OnFinish. Step progress, fulfillment and text changes are
 * raised again as the tutorial's own events, carrying the tutorial itself.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class Tutorial : ITutorial
    {
        public event TutorialProgressed OnProgress;
        public event TutorialStepFulfilled OnStepFulfilled;
        public event TutorialStepProgressed OnStepProgressed;
        public event TutorialFinished OnFinish;

        public event TutorialTextChanged OnTextChanged;

        public TutorialStep CurrentStep { get; private set; }
        public IEnumerable<TutorialFulfilledAction> FulfilledActions { get; private set; }

        public TutorialType Type { get; private set; }

        public bool Fulfilled { get; private set; }

        /// <summary>
        /// True when there is no current step or its text is empty, so a step without text pauses
        /// the tutorial.
        /// </summary>
        public bool Paused
        {
            get { return CurrentStep != null && CurrentStep.Text != string.Empty ? false : true; }
        }

        public Tutorial(TutorialType type, bool fulfilled)
        {
            Type = type;
            Fulfilled = fulfilled;
        }

        /// <summary>
        /// Detaches from and deinitializes the current step and drops the step list; with no
        /// current step, nothing changes.
        /// </summary>
        public void DeInitialize()
        {
            if (CurrentStep != null)
            {
                CurrentStep.OnProgress -= StepProgressed;
                CurrentStep.OnFullfilled -= StepFulfilled;
                CurrentStep.OnTextChanged -= StepTextChanged;
                CurrentStep.DeInitialize();
                CurrentStep = null;
                _steps = null;
            }
        }

        public void SetFulfilledActions(IEnumerable<TutorialFulfilledAction> actions)
        {
            FulfilledActions = actions;
        }

        public void SetTutorialSteps(IEnumerable<TutorialStep> tutorialSteps)
        {
            _steps = tutorialSteps.OrderBy(step => step.Step);
        }

        /// <summary>
        /// Runs only once; later calls do nothing.
        /// </summary>
        public void Activate()
        {
            if (!_activated)
            {
                _activated = true;
                LoadNextStep();
            }
        }

        private IEnumerable<TutorialStep> _steps;
        private bool _activated;

        private void LoadNextStep()
        {
            // Fulfilled steps are skipped, so a step already fulfilled before activation is never
            // activated.
            TutorialStep next = _steps.FirstOrDefault(each => !each.Fulfilled);

            //Unsubscribe
            if (CurrentStep != null)
            {
                // Detaching from the old step keeps its later events from reaching this tutorial
                // after it has been replaced.
                CurrentStep.OnProgress -= StepProgressed;
                CurrentStep.OnFullfilled -= StepFulfilled;
                CurrentStep.OnTextChanged -= StepTextChanged;
            }

            CurrentStep = next;
            if (next == null)
            {
                TutorialFulfilled();
            }
            else
            {
                next.OnProgress += StepProgressed;
                next.OnFullfilled += StepFulfilled;
                next.OnTextChanged += StepTextChanged;
                next.Activate();
            }

            // Raised after every step change, including the last one, so listeners also see the
            // tutorial become fulfilled.
            if (OnProgress != null)
            {
                OnProgress(this, new TutorialEventArgs(this));
            }
        }

        private void TutorialFulfilled()
        {
            Fulfilled = true;

            if (OnFinish != null)
            {
                OnFinish(this, new TutorialEventArgs(this));
            }
        }

        private void StepFulfilled(object sender, TutorialStepEventArgs args)
        {
            if (OnStepFulfilled != null)
            {
                OnStepFulfilled(this, new TutorialEventArgs(this, args.Step));
            }
            LoadNextStep();
        }

        private void StepProgressed(object sender, TutorialStepEventArgs args)
        {
            if (OnProgress != null)
            {
                OnProgress(this, new TutorialEventArgs(this));
            }
            // Silent progress still raises OnProgress but not OnStepProgressed.
            if (!args.Silent)
            {
                if (OnStepProgressed != null)
                {
                    OnStepProgressed(this, new TutorialEventArgs(this, args.Step));
                }
            }
        }

        private void StepTextChanged(object sender, TutorialStepEventArgs args)
        {
            if (OnTextChanged != null)
            {
                OnTextChanged(this, new TutorialEventArgs(this, args.Step));
            }
        }
    }
}
