namespace GalsaNia.Quatatia.Modules.Cards
{
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Reads a card's extra info from its server token; returns null when the token holds none.
    /// </summary>
    public delegate ICardInfo CardInfoHandler(JToken data);
}
