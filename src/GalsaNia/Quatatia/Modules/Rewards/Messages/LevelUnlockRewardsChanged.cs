/*
 * Bus message carrying the latest level-unlock rewards. RewardManager publishes it whenever those
 * rewards are fetched or reused from its cache.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Rewards.Messages
{
	public class LevelUnlockRewardsChanged : MessageBase
	{
        public LevelUnlockRewardsChanged(object sender, ILevelUnlockRewards rewards)
            : base(sender)
        {
            Rewards = rewards;
        }

        public ILevelUnlockRewards Rewards { get; set; }
    }
}
