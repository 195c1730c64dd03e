/*
 * Row view model for one offer in the overview list. Assigning Offer redraws the row: null shows
 * the empty placeholder. Otherwise both card views receive the offer and then their card, and the
 * text names the offering user, worded differently for personal and open offers. A timer started
 * in Init re-renders the remaining time on each tick and does nothing while the slot is empty.
 */
using GalsaNia.Core.DataBinding;
using GalsaNia.Scripts.Layout;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.CardParts.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradeOfferViewModel : ViewModelBehavior
    {
        public TradeOfferCardViewModel OfferedCard;
        public TradeOfferCardViewModel RequestedCard;
        public UILabel OfferingText;
        public UILabel RemainingTime;
        public GameObject Occupied;
        public GameObject Empty;
        
        private ILocalization _loca;

        private VOTradeOffer<ICard> _offer;
        /// <summary>
        /// The setter redraws immediately, so _loca must be registered before a non-null offer is
        /// assigned.
        /// </summary>
        public VOTradeOffer<ICard> Offer { get { return _offer; } set { _offer = value; Refresh(); } }

        protected override void registerServices()
        {
            base.registerServices();
            _loca = _serviceLocator.GetService<ILocalization>();
        }

        protected override void Init()
        {
            base.Init();
            // Starts the periodic tick that drives OnTimerTick and keeps the countdown current.
            StartTimer(1);
        }

        protected override void OnTimerTick()
        {
            base.OnTimerTick();

            RefreshRemainingTime();
        }

        private void Refresh()
        {
            if (Offer == null)
            {
                Occupied.SetActive(false);
                Empty.SetActive(true);
                return;
            }

            Occupied.SetActive(true);
            Empty.SetActive(false);

            // Offer is set before Card on each card view because the Card setter refreshes at once
            // and reads Offer.
            OfferedCard.Offer = Offer;
            OfferedCard.Card = Offer.Offer;
            RequestedCard.Offer = Offer;
            RequestedCard.Card = Offer.Request;

            // Personal offers and offers to anyone use different localisation keys, but both
            // receive the offering user's name.
            OfferingText.text = Offer.IsPersonalOffer ? _loca.GetString("trade_offer_user_offers", "name", Offer.Username) 
                : _loca.GetString("trade_offer_user_offers_anyone", "name", Offer.Username);

            RefreshRemainingTime();
        }

        private void RefreshRemainingTime()
        {
            if (Offer != null)
            {
                // The seconds left until the offer expires are formatted by DateUtils and inserted
                // as the time parameter.
                RemainingTime.text = _loca.GetString("trade_time_left", "time", DateUtils.timeString(Offer.ExpirationDeltaTime.GetRemainingSeconds()));
            }
        }

    }
}
