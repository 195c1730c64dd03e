/*
 * Rewards for a level change: the cards, the reward entries, and the old and new level numbers.
 */
using GalsaNia.Quatatia.Modules.Cards;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public interface ILevelUnlockRewards
    {
        List<VOCard> Cards { get; set; }
        int NewLevel { get; set; }
        int OldLevel { get; set; }
        List<LevelupRewardData> Rewards { get; set; }
    }
}
