/*
 * Selects cards by CardType and CardCategory, either one card in FilterCard or a sequence in
 * Filter; IFilteredCardList.OnFilterCards receives it.
 */
namespace GalsaNia.Quatatia.Modules.Cards
{
    using System.Collections.Generic;

    public interface ICardFilter
    {
        CardType CardType { get; set; }

        int CardCategory { get; set; }

        IEnumerable<ICard> Filter(IEnumerable<ICard> cards);

        bool FilterCard(ICard card);

        ICardFilter OverwriteWith(ICardFilter anotherFilter);
    }
}
