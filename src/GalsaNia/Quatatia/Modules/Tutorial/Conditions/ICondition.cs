/*
 * Tutorial condition with progress and fulfilled events, a settable progress value and fulfilled
 * flag, and calls to activate and deactivate it.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    /// <summary>
    /// Both delegates have the same sender and ConditionEventArgs shape.
    /// </summary>
    public delegate void ConditionProgressed(object sender, ConditionEventArgs args);
    public delegate void ConditionFullfilled(object sender, ConditionEventArgs args);

    public interface ICondition
    {
        event ConditionProgressed OnProgress;
        event ConditionFullfilled OnFullfilled;

        int Id { get; }
        int Progress { get; set; }
        bool Fulfilled { get; set; }

        void Activate();

		void DeActivate();
    }
}
