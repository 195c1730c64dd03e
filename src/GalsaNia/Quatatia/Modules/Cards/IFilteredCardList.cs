namespace GalsaNia.Quatatia.Modules.Cards
{
    /// <summary>
    /// A card list that can be filtered from a filter bar.
    /// </summary>
    public interface IFilteredCardList
    {
        void OnFilterCards(ICardFilter filter);
    }
}
