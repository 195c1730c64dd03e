/*
 * Entity message about a built entity that also records, in XpGained, whether experience was
 * gained for it.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class GameEntityBuiltMessage : GameEntityMessage
	{
		public GameEntityBuiltMessage(object sender, GameEntity ge, ICard card, bool xpGained)
			: base(sender, ge, card)
		{
			XpGained = xpGained;
		}

		public bool XpGained { get; private set; }
	}
}
