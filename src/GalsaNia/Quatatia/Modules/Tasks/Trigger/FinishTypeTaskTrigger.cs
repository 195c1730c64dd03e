/*
 * Fires when a GameEntityFinishedMessage's entity passes the abstract CheckTrigger. The
 * constructor stores a card type and an entity type string for subclasses to compare against.
 * FinishBuildingTypeTaskTrigger uses the string as a building type. It requires a Building card
 * and matches when the entity's BuildingDataProvider reports that type.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
	public abstract class FinishTypeTaskTrigger : BaseTaskTrigger
	{
		protected string _entityType;
		protected CardType _cardType;

		public FinishTypeTaskTrigger(
			IMessageBus messageBus,
			CardType cardType,
			string entityType
		)
		{
            _entityType = entityType;
            _cardType = cardType;

			AddSubscription(messageBus.Subscribe<GameEntityFinishedMessage>(OnEntityFinished));
		}

		private void OnEntityFinished(GameEntityFinishedMessage msg)
		{
			if (CheckTrigger(msg.GameEntity, msg.Card))
			{
				Trigger();
			}
		}

		/// <summary>
		/// Only the entity and card are passed on; finished messages carry no XP flag here.
		/// </summary>
		protected abstract bool CheckTrigger(GameEntity entity, ICard card);
	}

	public class FinishBuildingTypeTaskTrigger : FinishTypeTaskTrigger
	{
		public FinishBuildingTypeTaskTrigger(
			IMessageBus messageBus,
			string buildingType
		) : base(messageBus, CardType.Building, buildingType)
		{

		}

		protected override bool CheckTrigger(GameEntity entity, ICard card)
		{
			// The card is read without a null check, so every finished message reaching this
			// trigger must carry a card.
			if (card.type != _cardType)
			{
				return false;
			}

			var parkObject = entity.GetModule<BuildingDataProvider>();

			// When the entity has no BuildingDataProvider, the result is false.
			if (null != parkObject && parkObject.BuildingType == _entityType)
			{
				return true;
			}

			return false;
		}
	}
}
