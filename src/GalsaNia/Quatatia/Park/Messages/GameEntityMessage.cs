/*
 * Carries one game entity and an associated card alongside the sender handed to MessageBase; the
 * subclasses add only their type or extra flags.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Park.Messages
{
	// Abstract class for all GameEntity related Messages 
	public abstract class GameEntityMessage : MessageBase
	{

		public GameEntityMessage(object sender, GameEntity ge, ICard card) : base(sender)
		{
			GameEntity = ge;
			Card = card;
		}

		public GameEntity GameEntity { get; private set; }
		public ICard Card { get; private set; }
	}
}
