/*
 * Event payload naming a tutorial and, optionally, one of its TutorialSteps; Step is null when the
 * raiser passes none.
 */
using System;


namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class TutorialEventArgs : EventArgs
    {
        public TutorialEventArgs(ITutorial tutorial, TutorialStep step = null)
        {
            Tutorial = tutorial;
            Step = step;
        }

        public ITutorial Tutorial { get; private set; }

        public TutorialStep Step { get; private set; }
    }
}
