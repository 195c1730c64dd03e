/*
 * A message carrying a selected card from its sender; the card can only be set through the
 * constructor.
 */
namespace GalsaNia.Quatatia.Modules.Cards.Messages
{
	using GalsaNia.Core.Messages;
	
	public class CardSelectedMessage : MessageBase
	{
		public CardSelectedMessage(object sender, ICard card) : base(sender)
		{
			this.Card = card;
		}
		
		public ICard Card { get; private set; }
	}
}
