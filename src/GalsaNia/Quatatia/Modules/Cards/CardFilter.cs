namespace GalsaNia.Quatatia.Modules.Cards
{
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Matches cards by bit flags: type and category are flag sets, and a card passes when it
	/// shares at least one bit with each set that is in use.
	/// </summary>
	public class CardFilter : ICardFilter
	{
		private bool _ignoreCategory;

		/// <summary>
		/// Create a filter without any sorts or category restrictions.
		/// </summary>
		public CardFilter()
			: this(CardType.Unknown)
		{
			// Setting this again is redundant with the chained constructor, but it keeps the
			// parameterless filter category-free even if that chain changes.
			this._ignoreCategory = true;
		}

		/// <summary>
		/// Create a filter that does not specify a category.
		/// </summary>
		/// <param name="cardType">Card type.</param>
		public CardFilter(CardType cardType)
			: this(cardType, 0)
		{
			this._ignoreCategory = true;
		}

		/// <summary>
		/// Create a filter with a category.
		/// </summary>
		/// <param name="cardType">Card type.</param>
		/// <param name="cardCategory">Card category.</param>
		public CardFilter(CardType cardType, int cardCategory)
		{
			// A category of 0 means "all categories" here, so a category is matched only when it
			// is nonzero.
			if (cardCategory == 0)
			{
				this._ignoreCategory = true;
			}

			this.CardType = cardType;
			this.CardCategory = cardCategory;
		}

		/// <summary>
		/// Gets or sets the type of the card. If the type is CardType.Unknown, no filtering is applied.
		/// </summary>
		/// <value>The type of the card.</value>
		public CardType CardType { get; set; }

		/// <summary>
		/// Gets or sets the category of the card. If the category is 0, all categories results in true.
		/// </summary>
		/// <value>The category of the card.</value>
		public int CardCategory { get; set; }

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			ICardFilter other = obj as ICardFilter;
			if (other == null)
			{
				return false;
			}

			// Equal means the same type and category, so a filter that differs in any flag counts
			// as a change.
			return (other.CardCategory == this.CardCategory) && (other.CardType == this.CardType);
		}

		public override int GetHashCode()
		{
			return this.CardCategory.GetHashCode() + this.CardType.GetHashCode();
		}

		public IEnumerable<ICard> Filter(IEnumerable<ICard> cards)
		{
			// The query runs lazily, so the filter's current properties apply whenever the result
			// is enumerated, not when Filter is called.
			IEnumerable<ICard> result = from card in cards
										where ((this.CardType == CardType.Unknown) || (card.type & this.CardType) > 0) 
											  && (this._ignoreCategory || (this.CardCategory > 0 && (card.category & this.CardCategory) > 0))
				 						  select card;

			return result;
		}

		public bool FilterCard(ICard card)
		{
			return ((this.CardType == CardType.Unknown) || (card.type & this.CardType) > 0)
			&& (this._ignoreCategory || (this.CardCategory > 0 && (card.category & this.CardCategory) > 0));
		}

		/// <summary>
		/// Any field left unset in anotherFilter falls back to this filter's value. The result is
		/// built with the parameterless constructor, so it keeps ignoring category even when
		/// CardCategory gets a value.
		/// </summary>
		public ICardFilter OverwriteWith(ICardFilter anotherFilter)
		{
			return new CardFilter()
			{
				CardType = anotherFilter.CardType != CardType.Unknown ? anotherFilter.CardType : this.CardType,
				CardCategory = anotherFilter.CardCategory > 0 ? anotherFilter.CardCategory : this.CardCategory,
			};
		}
	}
}
