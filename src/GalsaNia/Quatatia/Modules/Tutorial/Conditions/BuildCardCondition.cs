/*
 * Condition that counts one progress step for each built entity whose card passes the card filter
 * of CardCondition, until its target amount is reached.
 */
using System;

using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Util;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
	public class BuildCardCondition : CardCondition
	{
        public BuildCardCondition(int id, IMessageBus bus, int target = 1)
            : base(id, bus, target)
        {
        }

        protected override void Init()
        {
			Subscribed(_bus.Subscribe<GameEntityBuiltMessage>(OnEntityBuilt));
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
