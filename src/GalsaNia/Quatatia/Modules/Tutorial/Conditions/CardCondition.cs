/*
 * Base for tutorial conditions that count card events filtered by card type and category.
 * InitParam is called per parameter and reads its name and value attributes to set the type,
 * category or target amount. Subclasses feed cards to CheckProgress, which counts only cards that
 * CardMatches accepts.
 */
using System;

using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Util;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
	public abstract class CardCondition : TutorialCondition
	{
        private CardType _cardType;
        private int _cardCategory;

        public CardCondition(int id, IMessageBus bus, int target = 1)
            : base(id, bus, target)
        {
        }

        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "type")
            {
                _cardType = EnumConverter<CardType>.Convert(param.GetAttribute("value", string.Empty), true);
            }

            if (param.GetAttribute("name", string.Empty) == "category")
            {
                // int.Parse throws on a value that is not an integer, as does the amount parameter
                // below.
                _cardCategory = int.Parse(param.GetAttribute("value", string.Empty));
            }

            if (param.GetAttribute("name", string.Empty) == "amount")
            {
                _target = int.Parse(param.GetAttribute("value", string.Empty));
            }
        }

        protected virtual void CheckProgress(ICard card)
        {
            if (CardMatches(card))
            {
                Progress++;
            }
        }

        /// <summary>
        /// Matches when no type filter is set, when the type matches and no category is set, or
        /// when the category bits overlap; with category 6 (binary 110), card categories 2 and 4
        /// match and 1 does not, whatever the card type.
        /// </summary>
        protected virtual bool CardMatches(ICard card)
        {
            if (_cardType == CardType.None
                || (_cardType == card.type && _cardCategory == 0)
                || (_cardCategory & card.category) > 0)
            {
                return true;
            }

            return false;
        }
    }
}
