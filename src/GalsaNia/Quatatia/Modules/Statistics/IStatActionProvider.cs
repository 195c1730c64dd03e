/*
 * Provider of action counts keyed by action string. It reports which actions it handles, gives
 * counts per animal id or per set, and records progress.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Statistics
{
    public interface IStatActionProvider
    {
        bool ProvidesAction(String action);

        int GetActionAmount(String action, int animalId);

        int GetActionSetAmount(String action);

        /// <summary>
        /// data is typed as object, so each provider decides what it accepts.
        /// </summary>
        void ProgressAction(String action, object data, int progress);
    }
}
