using GalsaNia.Quatatia.Modules.Cards;

/// <summary>
/// Card info lookups shared by all ICard implementations. Global, because some callers
/// (CardViewModel, MiniTaskFinishedNotification) do not import GalsaNia.Quatatia.Modules.Cards.
/// </summary>
public static class CardInfoExtensions
{
    public static bool HasCardInfo<T>(this ICard card) where T : ICardInfo
    {
        return card.GetCardInfo<T>() != null;
    }
}
