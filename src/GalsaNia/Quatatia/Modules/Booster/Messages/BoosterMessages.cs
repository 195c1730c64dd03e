using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Booster.Messages
{
    /// <summary>
    /// Nachricht, wenn Booster geschlossen wurde (entweder mit endBoosterGame oder openBooster).
    /// </summary>
    public class BoosterClosedMessage : MessageBase
    {
        /// <summary>
        /// Public field with no copy; receivers share the list given by the sender.
        /// </summary>
        public List<ICard> Cards;
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="sender">Sender des Events</param>
        public BoosterClosedMessage(object sender, List<ICard> cards)
            : base(sender)
        {
            // Stored as given; null is not checked.
            Cards = cards;
        }
    }
    /// <summary>
    /// Nachricht wenn sich Anzahl der verfügbaren Booster der Spieler geändert hat
    /// </summary>
    public class BoosterCountChangedMessage : MessageBase
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="sender">Sender des Events</param>
        public BoosterCountChangedMessage(object sender, int newCount) : base(sender)
        {
            // Any value is passed on; BoosterAvailableEffect treats only counts above 0 as
            // boosters being available.
            NewCount = newCount;
        }

        /// <summary>
        /// Anzahl der neuen verfügbaren Booster
        /// </summary>
        public int NewCount { get; set; }
    }
    /// <summary>
    /// Nachricht wenn der Booster neu geöffnet wurde, oder revealBooster angekommen ist
    /// </summary>
    public class BoosterOpenedMessage : MessageBase
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="sender">Sender des Events</param>
        public BoosterOpenedMessage(object sender, IBoosterGameData boosterGameData)
            : base(sender)
        {
            // Takes the interface, so both a getOpenBooster reply and other IBoosterGameData
            // sources fit.
            BoosterGameData = boosterGameData;
        }

        /// <summary>
        /// festgestellte ValueObjekt für den neu ausgewählten BoosterGame
        /// </summary>
        public IBoosterGameData BoosterGameData { get; private set;}
    }
    /// <summary>
    /// Nachricht wenn einen weiterer Versuch vom Spieler gekauft wurde
    /// </summary>
    public class BoosterTryBoughtMessage : MessageBase
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="sender">Sender des Events</param>
        public BoosterTryBoughtMessage(object sender) : base(sender)
        {

        }
    }
    /// <summary>
    /// Nachricht wenn Booster die im Mongo liegen geholt wurden
    /// </summary>
    public class BoostersReceivedMessage : MessageBase
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="sender">Sender des Events</param>
        public BoostersReceivedMessage(object sender, IEnumerable<VOBooster> boosters, IEnumerable<VOBoosterPrice> prices)
            : base(sender)
        {
            // Both sequences are stored unmaterialised; enumerating a lazy source again runs it
            // again.
            Boosters = boosters;
            Prices = prices;
        }

        /// <summary>
        /// Collection mit den Booster die geholt wurden
        /// </summary>
        public IEnumerable<VOBooster> Boosters { get; private set; }
        /// <summary>
        /// Collection für die Preise von den Booster
        /// </summary>
        public IEnumerable<VOBoosterPrice> Prices { get; private set; }
    }
    /// <summary>
    /// Nachricht wenn eine Karte im BoosterGame aufgedeckt wurde
    /// </summary>
    public class CardRevealedMessage : MessageBase
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="sender">Sender des Events</param>
        public CardRevealedMessage(object sender, VOBoosterCard card, int slotId, bool randomCard)
            : base(sender)
        {
            // SlotId is kept separately from Card so the view can place the card in the slot it
            // came from.
            Card = card;
            SlotId = slotId;
            RandomCard = randomCard;
        }

        /// <summary>
        /// Karte die aufgedeckt wurde
        /// </summary>
        public VOBoosterCard Card { get; private set; }
        /// <summary>
        /// Slot vom der Card
        /// </summary>
        public int SlotId { get; private set; }
        /// <summary>
        /// true wenn die Karte automatsch aufgedeckt wurde
        /// false wenn der User die Karte selber aufgedeckt hat
        /// </summary>
        public bool RandomCard { get; private set; }
    }
    /// <summary>
    /// Nachricht, um die Cards in den MiniPopupBoosterScrollView zu schieben.
    /// </summary>
    public class ShowBoosterRedeemEffectMessage : MessageBase
    {
        /// <summary>
        /// Holds the same cards twice: ICards for the card collection and Cards as view models for
        /// the scroll view.
        /// </summary>
        public List<ICard> ICards;

        public IEnumerable<BoosterCardViewModel> Cards { get; set;}


        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="sender">Sender des Events</param>
        public ShowBoosterRedeemEffectMessage(object sender, IEnumerable<BoosterCardViewModel> cards, List<ICard> iCards)
            : base(sender)
        {
            Cards = cards;
            ICards = iCards;
        }
    }
}
