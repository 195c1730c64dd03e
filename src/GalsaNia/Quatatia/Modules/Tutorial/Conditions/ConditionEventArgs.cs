/*
 * Event payload naming a condition and a progress count; TutorialCondition passes its current
 * progress when raising OnProgress and 0 for OnFullfilled.
 */
using System;


namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class ConditionEventArgs : EventArgs
    {
        public ConditionEventArgs(ICondition condition, int progress = 0)
        {
            Condition = condition;
            Progress = progress;
        }

        public ICondition Condition { get; private set; }
        public int Progress { get; private set; }
    }
}
