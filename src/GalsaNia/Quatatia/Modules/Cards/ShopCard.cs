/*
 * Wraps a card for the shop and records, once at construction, whether any entity in the current
 * park carries the card's id. CountCardInPark counts the matches again on each call. Both lookups
 * map card type to entity type the same way: animal and baby cards to animals, unmatched types to
 * enclosure objects.
 */
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Cards
{
	public class ShopCard
	{
	    private IEntityManager _entities;

		public ShopCard(ICard card)
		{
            Card = card;
            // Entities come from the Current instance, so the check follows whichever park that
            // refers to, not the Own one.
            _entities = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager;
            InPark = CheckCardInPark();
		}

		public ICard Card { get; set; }

		/// <summary>
		/// Settable, so callers can override the value computed at construction.
		/// </summary>
		public bool InPark { get; set; }

		public bool IsCollected 
		{ 
			get
			{
				// A card counts as collected if any copy is held or any is placed in the park.
				return InPark || Card.Count > 0;
			}
		}

        public int CountCardInPark()
        {
            GameEntityType entityType;

            switch (Card.type)
            {
                case CardType.Animal:
                    entityType = GameEntityTypeZoo.ANIMALS;
                    break;
                case CardType.Baby:
                    entityType = GameEntityTypeZoo.ANIMALS;
                    break;
                case CardType.Building:
                    entityType = GameEntityTypeZoo.BUILDINGS;
                    break;
                case CardType.Decoration:
                    entityType = GameEntityTypeZoo.DECORATIONS;
                    break;
                case CardType.Enclosure:
                    entityType = GameEntityTypeZoo.ENCLOSURES;
                    break;
                default:
                    entityType = GameEntityTypeZoo.ENCLOSURE_OBJECTS;
                    break;
            }

            var inPark = 0;
            var gameEntities = _entities.GetEntitiesOfType(entityType);
            foreach (var entityFromPark in gameEntities)
            {
                // Matches are made by card id only, so every placed entity of that type with this
                // id is counted.
                if (entityFromPark.GetModule<ParkObjectDataProvider>().CardId == Card.Id)
                {
                    ++inPark;
                }
            }
            return inPark;
        }

        private bool CheckCardInPark()
        {
            GameEntityType entityType;

            switch (Card.type)
            {
                case CardType.Animal:
                    entityType = GameEntityTypeZoo.ANIMALS;
                    break;
                case CardType.Baby:
                    entityType = GameEntityTypeZoo.ANIMALS;
                    break;
                case CardType.Building:
                    entityType = GameEntityTypeZoo.BUILDINGS;
                    break;
                case CardType.Decoration:
                    entityType = GameEntityTypeZoo.DECORATIONS;
                    break;
                case CardType.Enclosure:
                    entityType = GameEntityTypeZoo.ENCLOSURES;
                    break;
                default:
                    entityType = GameEntityTypeZoo.ENCLOSURE_OBJECTS;
                    break;
            }

            var gameEntities = _entities.GetEntitiesOfType(entityType);
            foreach (var entityFromPark in gameEntities)
            {
                // Stops at the first matching entity, unlike CountCardInPark, which scans them
                // all.
                if (entityFromPark.GetModule<ParkObjectDataProvider>().CardId == Card.Id)
                {
                    return true;
                }
            }
            return false;
        }
	}
}
