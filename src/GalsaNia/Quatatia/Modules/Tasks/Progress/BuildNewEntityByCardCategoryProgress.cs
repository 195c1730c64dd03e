/*
 * Counts the distinct cards of one card category among the current entities of one entity type, as
 * a task's progress value. Each entity's ParkObjectDataProvider gives its card id, and the card
 * manager gives the card whose category is tested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
	public class BuildNewEntityByCardCategoryProgress : ITaskProgress
	{
		private IEntityManager _entityManager ;
		private int _cardCategory;
		private GameEntityType _entityType;
		private ICardManager _cards;

		public BuildNewEntityByCardCategoryProgress(IEntityManager entityManager, ICardManager cards, int cardCategory, GameEntityType entityType)
		{
			_entityManager = entityManager;
			_cards = cards;
			_cardCategory = cardCategory;
			_entityType = entityType;
		}
		
		public float CalcProgress()
		{
			IEnumerable<GameEntity> entities = _entityManager.GetEntitiesOfType(_entityType);
			
			List <int> cardIds = new List<int>();
			foreach(GameEntity e in entities)
			{
				ParkObjectDataProvider parkObjectDataProvider = e.GetModule <ParkObjectDataProvider>();
				
				// Ids already counted are skipped, so the result counts cards, not entities: three
				// entities built from one matching card count as 1.
				if(cardIds.Contains(parkObjectDataProvider.CardId))
				{
					continue;	
				}

				ICard card = _cards.GetCard(parkObjectDataProvider.CardId);
				// The category is a bit mask and any shared bit matches, e.g. card category 6
				// against mask 2.
				if((card.category & _cardCategory) > 0)
				{
					cardIds.Add(card.Id);	
				}
			}
			
			return (float)cardIds.Count;
		}
	}
}
