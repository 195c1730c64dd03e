namespace GalsaNia.Quatatia.Modules.CardParts
{
    using System.Collections.Generic;
    using GalsaNia.Quatatia.Modules.Cards;

    /// <summary>
    /// Card parts: the part cards of the catalogue, the user's parts, redeeming and completing.
    /// </summary>
    public interface ICardPartManager
    {
        List<ICard> AllCardParts { get; }

        void RetrieveCardParts();

        void RedeemCard(int cardId);

        void CompleteCard(ICard card);

        ICard GetCard(int cardId);

        IEnumerable<ICard> GetUserCardParts();
    }
}
