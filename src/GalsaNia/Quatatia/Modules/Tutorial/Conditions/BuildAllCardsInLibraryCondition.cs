/*
 * Condition fulfilled once the user holds no matching card with a count above zero. It checks
 * right at Init, so an already satisfied state fulfills immediately, and checks again after each
 * build of a matching card.
 */
using System.Linq;

using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
	public class BuildAllCardsInLibraryCondition : CardCondition
	{
		private ICardManager _cards;

        public BuildAllCardsInLibraryCondition(int id, IMessageBus bus, ICardManager cards, int target = 1)
            : base(id, bus, target)
        {
			_cards = cards;
        }

        protected override void Init()
        {
			Subscribed(_bus.Subscribe<GameEntityBuiltMessage>(OnEntityBuilt));
			CheckCondition();
        }

		protected override void Deinit()
        {
        }

		private void OnEntityBuilt(GameEntityBuiltMessage msg)
		{
			if (CardMatches(msg.Card))
			{
				CheckCondition();
			}
		}

		private void CheckCondition()
		{
			var cards = _cards.GetUserCards();
			// With no matching cards at all, nothing exists and the condition is fulfilled at
			// once.
			var exists = cards.Any(c => CardMatches(c) && c.Count > 0);
			if (!exists)
			{
				Fulfilled = true;
			}
		}
    }
}
