namespace GalsaNia.Quatatia.Modules.Cards
{
    /// <summary>
    /// Extra information attached to a card (parts, breeding, special cards).
    /// </summary>
    public interface ICardInfo
    {
        ICard Card { get; set; }
    }
}
