/*
 * Card-based condition with a default target of 1 whose handler passes the card from a
 * GameEntityBuiltMessage to CheckProgress inherited from CardCondition.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class GameEntityInParkCondition : CardCondition
    {
        public GameEntityInParkCondition(int id, IMessageBus bus, int target = 1)
            : base(id, bus, target)
        {
        }

        protected override void Init()
        {
        }

        protected override void Deinit()
        {
        }

        private void OnEntityBuilt(GameEntityBuiltMessage msg)
        {
            CheckProgress(msg.Card);
        }
    }
}
