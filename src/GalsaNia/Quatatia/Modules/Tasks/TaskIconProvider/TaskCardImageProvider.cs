/*
 * Supplies a task's picture as a card looked up by id from the card manager on each call; the icon
 * name is always empty.
 */
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider
{
	public class TaskCardImageProvider : ITaskIconProvider
	{
		private ICardManager _cards;
		
		private int _cardId;
		
		public TaskCardImageProvider(int cardId, ICardManager cards)
		{
			_cardId = cardId;
			_cards = cards;
		}
		
		public ICard GetTaskCard()
		{
			return _cards.GetCard(_cardId);
		}
		
		public string GetIconName()
		{
			return string.Empty;
		}
	}
}
