/*
 * Entity message type; subscribers tell it apart only by its type.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class GameEntityUpdatedMessage : GameEntityMessage
	{
		public GameEntityUpdatedMessage(object sender, GameEntity ge, ICard card) : base(sender, ge, card)
		{

		}
	}
}
