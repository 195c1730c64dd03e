/*
 * Generic trade manager over one tradable type. It exposes trade slots and offers, refreshes them,
 * creates trades, accepts, declines or cancels offers, and fetches the insert price. The
 * constraint requires TTradable to implement ITradable, so each item carries an Id.
 */
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Payment;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Trade
{
    public interface ITradeManager<TTradable> where TTradable : ITradable
    {
        IEnumerable<VOTradeSlot<TTradable>> TradeSlots { get; }

        IEnumerable<VOTradeOffer<TTradable>> Offers { get; }

        void RefreshTradeSlots();

        void RefreshOffers();

        void Trade(TTradable offer, TTradable request, IPrice insertPrice, string slotType, bool randomTrade, IFriend friend);
        void AcceptOffer(VOTradeOffer<TTradable> offer, IPrice insertPrice, string slotType);
        void DeclineOffer(VOTradeOffer<TTradable> offer);
        /// <summary>
        /// Cancel takes only the offer id, while accept and decline take the whole offer object.
        /// </summary>
        void CancelOffer(int offerId);
        void GetInsertPrice();
    }
}
