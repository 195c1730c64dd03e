/*
 * Entity message type with no data of its own beyond entity and card.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class GameEntityMovedMessage : GameEntityMessage
	{
		public GameEntityMovedMessage(object sender, GameEntity ge, ICard card) : base(sender, ge, card)
		{

		}
	}
}
