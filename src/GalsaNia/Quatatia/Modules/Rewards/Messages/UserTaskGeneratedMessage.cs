/*
 * Bus message carrying a generated user mini task. RewardManager publishes one for each UserTask
 * reward it grants.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Tasks;

namespace GalsaNia.Quatatia.Modules.Rewards.Messages
{
    public class UserTaskGeneratedMessage : MessageBase
    {
        public UserTaskGeneratedMessage(object sender, VOUserMiniTask task)
            : base(sender)
        {
            Task = task;
        }

        public VOUserMiniTask Task { get; set; }
    }
}
