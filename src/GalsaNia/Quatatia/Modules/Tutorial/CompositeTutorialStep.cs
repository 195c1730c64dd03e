/*
 * Tutorial step that runs child steps one after another, ordered by their Step number. On each
 * switch it activates the first unfulfilled child, copies its buttons and texts onto itself, and
 * relays the child's progress. When no unfulfilled child remains it reports itself fulfilled.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Tutorial.Conditions;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
	public class CompositeTutorialStep : TutorialStep
	{
		private TutorialStep _currentStep;
		public IEnumerable<TutorialStep> Steps { get; private set; }

		public CompositeTutorialStep(int step) 
			: base(string.Empty, step, string.Empty, string.Empty)
		{
		}

		public void SetTutorialSteps(IEnumerable<TutorialStep> steps)
		{
			// OrderBy is deferred, so each enumeration reorders the source and sees the children's
			// current state; Steps must be set before Activate.
			Steps = steps.OrderBy(each => each.Step);
		}

		public override ICondition Condition
		{
			get 
			{ 
				// Progress comes from the children, so this step has no own condition and ignores
				// assignments.
				return null;
			}
			set { }
		}

		public override void Activate()
		{
			LoadNextStep();
		}

		private void LoadNextStep()
		{
			// Detaches from the previous child so its later events no longer drive this step.
			if (_currentStep != null)
			{
				_currentStep.OnProgress -= _currentStep_OnProgress;
				_currentStep.OnFullfilled -= _currentStep_OnFullfilled;
			}

			// Rescans from the start each time, so an already fulfilled child is skipped.
			var current = Steps.FirstOrDefault(step => !step.Fulfilled);

			if (current == null)
			{
				StepFulfilled();
				return;
			}

			_currentStep = current;
			_currentStep.OnProgress += _currentStep_OnProgress;
			_currentStep.OnFullfilled += _currentStep_OnFullfilled;
			SetTutorialButtons(_currentStep.TutorialButtons);
			SetTexts(_currentStep.Headline, _currentStep.Text);

			_currentStep.Activate();
		}

		void _currentStep_OnFullfilled(object sender, TutorialStepEventArgs args)
		{
			LoadNextStep();
		}

		void _currentStep_OnProgress(object sender, TutorialStepEventArgs args)
		{
			SilentStepProgressed();
		}
	}
}
