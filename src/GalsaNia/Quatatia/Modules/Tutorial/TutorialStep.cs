/*
 * Holds one tutorial step: its id, its position, texts, buttons, actions and an optional
 * condition. It turns the condition's events into its own. Assigning Condition moves the step's
 * subscriptions to the new condition. Activate starts the condition and runs the actions.
 * Fulfilment sets Fulfilled and raises OnFullfilled, and progress raises OnProgress, with
 * TutorialStepEventArgs carrying the step and a Silent flag.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Tutorial.Conditions;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class TutorialStepEventArgs : EventArgs
    {
        public TutorialStepEventArgs(TutorialStep step)
        {
            Step = step;
        }
        public TutorialStep Step { get; private set; }
        /// <summary>
        /// Set to true only by SilentStepProgressed.
        /// </summary>
        public bool Silent { get; set; }
    }

    public class TutorialStep
    {
        public delegate void TutorialStepFullfilled(object sender, TutorialStepEventArgs args);
        public delegate void TutorialStepProgressed(object sender, TutorialStepEventArgs args);
        public delegate void TutorialStepTextChanged(object sender, TutorialStepEventArgs args);

        public event TutorialStepProgressed OnProgress;
        public event TutorialStepFullfilled OnFullfilled;
        public event TutorialStepTextChanged OnTextChanged;

        public string StepID { get; private set; }
        public int Step { get; private set; }
        /// <summary>
        /// Set at construction from saved progress and afterwards only by StepFulfilled; nothing
        /// here sets it back to false.
        /// </summary>
        public bool Fulfilled { get; private set; }

        private string _headline;
        private string _text;

        public IEnumerable<TutorialStepAction> Actions { get; set; }

        public string Headline { get { return _headline; } }
        public string Text { get { return _text; } }

        private IEnumerable<TutorialActiveButton> _tutorialButtons;

        private ICondition _condition;
        /// <summary>
        /// Starts with no condition, actions or buttons; the factory assigns them after
        /// construction.
        /// </summary>
        public TutorialStep(string stepID, int step, string headline = "", string text = "", bool fulfilled = false)
        {
            StepID = stepID;
            Step = step;
            Fulfilled = fulfilled;
            _headline = headline;
            _text = text;
        }

        /// <summary>
        /// For subclasses: replaces both texts and raises OnTextChanged.
        /// </summary>
        protected void SetTexts(string headline, string text)
        {
            _headline = headline;
            _text = text;

            if (OnTextChanged != null)
            {
                OnTextChanged(this, new TutorialStepEventArgs(this));
            }
        }

        /// <summary>
        /// Unsubscribes before DeActivate, so the step no longer reacts to anything the condition
        /// raises while shutting down. The condition is then cleared.
        /// </summary>
        public void DeInitialize()
        {
            if (_condition != null)
            {
                _condition.OnProgress -= _condition_OnProgress;
                _condition.OnFullfilled -= _condition_OnFullfilled;
                _condition.DeActivate();
                _condition = null;
            }
        }

        public void SetTutorialButtons(IEnumerable<TutorialActiveButton> buttons)
        {
            _tutorialButtons = buttons;
        }

        /// <summary>
        /// The setter unsubscribes from the old condition first, so a replaced condition no longer
        /// drives this step.
        /// </summary>
        public virtual ICondition Condition 
        { 
            get 
            { 
                return _condition;
            }
            set 
            {
                if (_condition != null)
                {
                    _condition.OnProgress -= _condition_OnProgress;
                    _condition.OnFullfilled -= _condition_OnFullfilled;
                }
                _condition = value;
                if (_condition != null)
                {
                    _condition.OnProgress += _condition_OnProgress;
                    _condition.OnFullfilled += _condition_OnFullfilled;
                }
            } 
        }

		public IEnumerable<TutorialActiveButton> TutorialButtons { get { return _tutorialButtons; } }

		/// <summary>
		/// Activates the condition first, then executes every action each time it is called.
		/// Actions is iterated without a null check, so it must be assigned beforehand.
		/// </summary>
		public virtual void Activate()
		{
			if (Condition != null)
			{
				Condition.Activate();
			}

			foreach (var a in Actions) {
				a.execute();
			}
        }

        /// <summary>
        /// Fulfilled is set before the event fires, so handlers building progress entries read it
        /// as true.
        /// </summary>
        protected void StepFulfilled()
        {
            Fulfilled = true;
            if (OnFullfilled != null)
            {
                OnFullfilled(this, new TutorialStepEventArgs(this));
            }
        }

        protected void StepProgressed()
        {
            if (OnProgress != null)
            {
                OnProgress(this, new TutorialStepEventArgs(this));
            }
        }

        protected void SilentStepProgressed()
        {
            if (OnProgress != null)
            {
                OnProgress(this, new TutorialStepEventArgs(this) { Silent = true });
            }
        }

        void _condition_OnFullfilled(object sender, ConditionEventArgs args)
        {
            StepFulfilled();
        }

        void _condition_OnProgress(object sender, ConditionEventArgs args)
        {
            StepProgressed();
        }
    }
}
