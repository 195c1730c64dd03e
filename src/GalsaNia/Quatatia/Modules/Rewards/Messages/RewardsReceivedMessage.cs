/*
 * Bus message carrying an array of rewards. RewardManager subscribes to it and grants every reward
 * in the array.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Rewards.Messages
{
    public class RewardsReceivedMessage : MessageBase
    {
        public RewardsReceivedMessage(object sender, VOReward[] rewards)
            : base(sender)
        {
            Rewards = rewards;
        }

        public VOReward[] Rewards { get; set; }
    }
}
