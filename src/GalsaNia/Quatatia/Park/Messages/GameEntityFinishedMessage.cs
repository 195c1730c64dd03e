/*
 * Entity message with no fields of its own beyond the entity, card and sender.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class GameEntityFinishedMessage : GameEntityMessage
	{
		public GameEntityFinishedMessage(object sender, GameEntity ge, ICard card) : base(sender, ge, card)
		{
		 
		}
	}
}
