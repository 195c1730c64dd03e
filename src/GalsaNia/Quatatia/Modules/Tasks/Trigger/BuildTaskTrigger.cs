/*
 * Base for build triggers. It subscribes to both built and moved messages and sends each through
 * the virtual CheckTrigger, calling Trigger when that returns true. Moved messages carry no XP
 * flag, so they are checked with xpGained false. As a result, a trigger created with atXpGainOnly
 * never fires on a move.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
	public abstract class BuildTaskTrigger : BaseTaskTrigger
	{
		protected CardType _cardType;
		protected bool _atXpGainOnly;

		public BuildTaskTrigger(
			IMessageBus messageBus,
			CardType cardType,
			bool atXpGainOnly = false
		)
		{
			_cardType = cardType;
			_atXpGainOnly = atXpGainOnly;

			AddSubscription(messageBus.Subscribe<GameEntityBuiltMessage>(OnEntityBuilt));
			AddSubscription(messageBus.Subscribe<GameEntityMovedMessage>(OnEntityBuilt));
		}

		private void OnEntityBuilt(GameEntityMovedMessage msg)
		{
			// No XP value is passed, so the check runs with the default xpGained false.
			if (CheckTrigger(msg.GameEntity, msg.Card))
			{
				Trigger();
			}
		}

		private void OnEntityBuilt(GameEntityBuiltMessage msg)
		{
			if (CheckTrigger(msg.GameEntity, msg.Card, msg.XpGained))
			{
				Trigger();
			}
		}

		/// <summary>
		/// The common rule is a non-null card whose type equals _cardType, plus an XP gain when
		/// _atXpGainOnly is set. Overrides call this first and then narrow it down.
		/// </summary>
		protected virtual bool CheckTrigger(GameEntity entity, ICard card, bool xpGained = false)
		{
			if (card == null || card.type != _cardType)
			{
				return false;
			}

			if (_atXpGainOnly
			    && !xpGained)
			{
				return false;
			}

			return true;
		}
	}
}
