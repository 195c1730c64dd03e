/*
 * Statistics store with named float stats that can be set, incremented and refreshed. It also
 * registers IStatActionProvider objects, answers action-count queries shaped like theirs, and
 * takes task stats.
 */
using GalsaNia.Quatatia.Modules.Tasks;
using System;

namespace GalsaNia.Quatatia.Modules.Statistics
{
    public interface IStatistics
    {
        void AddActionProvider(IStatActionProvider provider);

        /// <summary>
        /// Same shape as IStatActionProvider.GetActionAmount, but the second parameter is named id
        /// rather than animalId.
        /// </summary>
        int GetActionAmount(String action, int id);

        int GetActionSetAmount(String action);

        float GetStatValue(String statName);

        bool HasStat(String statName);

        void IncrementStat(String statName, float amount);

        void SetStat(String statName, float value);

        void RefreshStat(String statName);

        void AddTaskStat(ITaskStat stat);
    }
}
