namespace GalsaNia.Quatatia.Modules.Cards
{
    using GalsaNia.Quatatia.Modules.Trade;
    using GalsaNia.Quatatia.Payment;

    /// <summary>
    /// A card of the catalogue together with the user's ownership data (Count, LastAction,
    /// ManuallyUnlocked). The lower-case names are the server's field names.
    /// </summary>
    public interface ICard : ITradable
    {
        string name { get; }

        CardType type { get; }

        CardRarity? rarity { get; set; }

        int category { get; }

        int stack_size { get; }

        bool unique { get; }

        bool in_shop { get; }

        bool in_trade { get; }

        string Translation { get; }

        string Description { get; }

        string Dimension { get; }

        string FreeSpace { get; }

        IPrice Price { get; }

        int ReleaseXp { get; }

        int Count { get; set; }

        int LastAction { get; set; }

        bool ManuallyUnlocked { get; set; }

        T GetCardInfo<T>() where T : ICardInfo;

        void Update(ICard card);

        void FullyUpdate(ICard card);

        void UpdateUserHasCardInfos(UserHasCardData data);
    }
}
