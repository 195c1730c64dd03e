/*
 * Entity message type adding nothing to the base entity, card and sender.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class GameEntityRemovingMessage : GameEntityMessage
	{
		public GameEntityRemovingMessage(object sender, GameEntity ge, ICard card) : base(sender, ge, card)
		{
		}
	}
}
