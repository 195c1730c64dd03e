namespace GalsaNia.Quatatia.Modules.Cards
{
    using System.Collections.Generic;
    using GalsaNia.Quatatia.Payment;

    /// <summary>
    /// The card catalogue and the user's cards.
    /// </summary>
    public interface ICardManager
    {
        void RefreshCards();

        IEnumerable<ICard> GetCards();

        IEnumerable<ICard> GetUserCards();

        IEnumerable<ICard> GetShopCards();

        ICard GetCard(int cardId);

        void UpdateUserCard(ICard card);

        void AddCardFromServer(ICard card);

        /// <summary>
        /// Adds amount copies (one when not given) to the user's count of the card.
        /// </summary>
        void AddCard(ICard card, int amount = 1);

        void SellCard(ICard card);

        void RegisterCardInfoHandler(CardInfoHandler handler);

        IPrice CalcUnlockPriceForCard(ICard card);
    }
}
