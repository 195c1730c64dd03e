/*
 * Keeps client booster state in step with the booster web service. Public methods send requests
 * through BoosterService, and the OnComplete and OnError handlers hooked up in InitializeSelf
 * update cached state and publish bus messages. The open booster lives in _boosterGameData, which
 * only getOpenBooster_OnComplete sets. RevealCard, RevealRandomCards, RedeemCards and
 * OnAnotherTryBought therefore rely on CheckForOpenBooster having completed with an available
 * booster first. The service counts as initialized once a booster count arrives. The constructor
 * also registers the popup used for daily booster backend notifications.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Booster.DataTransfer;
using GalsaNia.Quatatia.Modules.Booster.Messages;
using GalsaNia.Quatatia.Modules.Booster.Payment;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using Cards = GalsaNia.Quatatia.Modules.Cards;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class BoosterManager : InitializableService, IBoosterManager
    {
        public override InitPriority Priority
        {
            get
            {
                return InitPriority.Low;
            }
        }

        /// <summary>
        /// Backend notification type handled by the daily booster handler registered in the
        /// constructor.
        /// </summary>
        public const int EN_NOTIFICATION_TYPE_DAILY_BOOSTER = 140;

        private BoosterService _boosterService;

        private int _boostersAvailable;

        /// <summary>
        /// Open booster state from the last getOpenBooster response, or null when none is
        /// available. Reveal counters are lowered locally before a request and replaced by each
        /// reveal response.
        /// </summary>
        private IBoosterGameData _boosterGameData;

        private ICardManager _cards;

        private IEnumerable<VOBoosterPrice> _prices;

        private IBackendNotificationManager _notifications;

        public BoosterManager(BoosterService service, ICardManager cards, IMessageBus bus, IBackendNotificationManager notifications)
            : base(bus)
        {
            _boosterService = service;
            _cards = cards;
            _notifications = notifications;

            // Registered in the constructor, so it exists before initialization and
            // DeInitializeSelf does not remove it. It builds a DailyBoosterBackendNotification
            // with a single OK button, keeps the backend id, and joins two localized paragraphs
            // with two line breaks.
            _notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_DAILY_BOOSTER, (notification) =>
            {
                var icon = "boosterpack";
                return new NotificationConfig(typeof(Scripts.DailyBoosterBackendNotification),
                new NotificationButton[] {
                    new NotificationButton(Loca.Get("alert_button_ok"), null),
                },
                new BackendNotificationData() {
                    Content = Loca.Get("daily_booster_popup_description_above") + "<br><br>" + Loca.Get("daily_booster_popup_description_bottom"),
                    Title = Loca.Get("daily_booster_popup_description_title"),
                    Icon = icon,
                    Id = notification.Id
                });
            });
        }

        /// <summary>
        /// Mirrors InitializeSelf handler by handler. Every += there needs its -= here, or a
        /// manager initialized again would handle each response twice.
        /// </summary>
        protected override void DeInitializeSelf()
        {
            _boosterService.getBoosterCount.OnComplete -= getBoosterCount_OnComplete;
            _boosterService.getBoosterCount.OnError -= getBoosterCount_OnError;

            _boosterService.getOpenBooster.OnComplete -= getOpenBooster_OnComplete;
            _boosterService.getOpenBooster.OnError -= getOpenBooster_OnError;

            _boosterService.openBooster.OnComplete -= openBooster_OnComplete;
            _boosterService.openBooster.OnError -= openBooster_OnError;

            _boosterService.revealCard.OnComplete -= revealCard_OnComplete;
            _boosterService.revealCard.OnError -= revealCard_OnError;

            _boosterService.revealRandomBoosterCards.OnComplete -= revealRandomBoosterCards_OnComplete;
            _boosterService.revealRandomBoosterCards.OnError -= revealRandomBoosterCards_OnError;

            _boosterService.redeemCards.OnComplete -= redeemCards_OnComplete;
            _boosterService.redeemCards.OnError -= redeemCards_OnError;
        }

        protected override void InitializeSelf()
        {
            _boosterService.getBoosterCount.OnComplete += getBoosterCount_OnComplete;
            _boosterService.getBoosterCount.OnError += getBoosterCount_OnError;

            _boosterService.getOpenBooster.OnComplete += getOpenBooster_OnComplete;
            _boosterService.getOpenBooster.OnError += getOpenBooster_OnError;

            _boosterService.openBooster.OnComplete += openBooster_OnComplete;
            _boosterService.openBooster.OnError += openBooster_OnError;

            _boosterService.revealCard.OnComplete += revealCard_OnComplete;
            _boosterService.revealCard.OnError += revealCard_OnError;

            _boosterService.revealRandomBoosterCards.OnComplete += revealRandomBoosterCards_OnComplete;
            _boosterService.revealRandomBoosterCards.OnError += revealRandomBoosterCards_OnError;

            _boosterService.redeemCards.OnComplete += redeemCards_OnComplete;
            _boosterService.redeemCards.OnError += redeemCards_OnError;

            // Bus subscriptions go to AddSubscribtionForCleanup instead of being undone in
            // DeInitializeSelf.
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<BuyAnotherTryResponse>>(OnAnotherTryBought));
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<BuyBoosterResponse>>(OnBoosterBought));

            // Initialization finishes only when this request succeeds, because the error handler
            // just logs and does not set IsInitializedSelf.
            GetBoosterCount();
        }
        
        /// <summary>
        /// The answer arrives in getOpenBooster_OnComplete, which publishes either
        /// BoosterOpenedMessage or BoostersReceivedMessage.
        /// </summary>
        public void CheckForOpenBooster()
        {
            _boosterService.GetOpenBooster();
        }
        
        public void GetBoosterCount()
        {
            _boosterService.GetBoosterCount();
        }
        
        public void OpenBooster(int qualityId)
        {
            _boosterService.OpenBooster(qualityId);
        }

        /// <summary>
        /// Lowers RevealsLeft and CardsLeft before the request, and CardRevealed later replaces
        /// both with the server's values. For example, RevealsLeft 2 and CardsLeft 9 become 1 and 8
        /// at once. When no reveals are left, nothing is sent.
        /// </summary>
        public void RevealCard(int slotId)
        {
            if (_boosterGameData.RevealsLeft > 0)
            {
                _boosterGameData.RevealsLeft--;
                _boosterGameData.CardsLeft--;
                _boosterService.RevealCard(_boosterGameData.BoosterId, slotId);
            }
        }

        /// <summary>
        /// Takes four reveals and four cards at once, for example 8 becomes 4, as long as at least
        /// one reveal is left. The reveal responses then overwrite both counts.
        /// </summary>
        public void RevealRandomCards(int boosterId)
        {
            if (_boosterGameData.RevealsLeft > 0)
            {
                _boosterGameData.RevealsLeft -= 4;
                _boosterGameData.CardsLeft -= 4;
                _boosterService.RevealRandomCards(boosterId);
            }
        }

        /// <summary>
        /// Sends the redeem request only when RevealsLeft is exactly zero.
        /// </summary>
        public void RedeemCards(int boosterId)
        {
            if (_boosterGameData.RevealsLeft == 0)
            {
                _boosterService.RedeemCards(boosterId);
            }
        }

        /// <summary>
        /// Handles both single and random reveals, and passes randomCard on into the message. A
        /// response with a non-empty Error is logged and dropped, so the locally lowered counters
        /// stay as they are.
        /// </summary>
        private void CardRevealed(RevealCardResponse response, bool randomCard)
        {
            if (response.Error != null && response.Error != string.Empty)
            {
                Logger.Log("[Error:r]Error trying to reveal booster card: " + response.Error);
                return;
            }

            _boosterGameData.RevealsLeft = response.RevealsLeft;
            _boosterGameData.CardsLeft = response.CardsLeft;
            _boosterGameData.RevealPrice = response.RevealPrice;

            _bus.Publish(new CardRevealedMessage(this, response.Card, response.SlotId, randomCard));
        }

        private void getBoosterCount_OnComplete(GetBoosterCountResponse response)
        {
            _boostersAvailable = response.Count;
            _bus.Publish(new BoosterCountChangedMessage(this, _boostersAvailable));
            // Set on every successful count, so it is set again after a purchase or a redeem.
            IsInitializedSelf = true;
        }

        private void getBoosterCount_OnError(GalsaNia.Core.WebServices.WebError error)
        {
            Logger.Log("[Error:r]Error executing getBoosterCount: " + error.message);
        }
        
        private void getOpenBooster_OnError(GalsaNia.Core.WebServices.WebError error)
        {
            Logger.Log("[Error:r]Error executing getOpenBooster: " + error.message);
        }

        private void getOpenBooster_OnComplete(GetOpenBoosterResponse response)
        {
            // reset booster game data
            _boosterGameData = null;

            if (response.Available)
            {
                // The response object itself becomes the game data, so its counters are the ones
                // that are later lowered and overwritten.
                _boosterGameData = response;

                // Takes the id from the first card, or 0 when there are no cards.
                _boosterGameData.BoosterId = _boosterGameData.Cards.Count > 0 ? _boosterGameData.Cards[0].BoosterId : 0;
                
                // populate cards
                foreach (VOBoosterListEntry card in _boosterGameData.Names)
                {
                    // Resolves each entry's CardId through the card manager.
                    // BoosterListEntryViewModel reads these cards for name, rarity and price.
                    card.Card = _cards.GetCard(card.CardId);
                }

                _bus.Publish(new BoosterOpenedMessage(this, _boosterGameData));
            }
            else
            {
                // Prices are cached only on this branch, so an opened booster leaves earlier
                // prices in place.
                _prices = response.BoosterPrices;
                _bus.Publish(new BoostersReceivedMessage(this, response.Boosters, _prices));
            }
        }

        private void openBooster_OnError(GalsaNia.Core.WebServices.WebError obj)
        {
            
        }

        /// <summary>
        /// A failed open publishes nothing and triggers no reload.
        /// </summary>
        private void openBooster_OnComplete(Services.SuccessResponse obj)
        {
            if (obj.Success)
            {
                CheckForOpenBooster();
            }
        }

        private void revealCard_OnError(GalsaNia.Core.WebServices.WebError error)
        {
            Logger.Log("[Error:r]Error executing revealCard: " + error.message);
        }

        private void revealCard_OnComplete(RevealCardResponse response)
        {
            CardRevealed(response, false);
        }

        private void revealRandomBoosterCards_OnError(GalsaNia.Core.WebServices.WebError error)
        {
            Logger.Log("[Error:r]Error trying to reveal random booster cards: " + error.message);
        }

        /// <summary>
        /// Each response goes through CardRevealed separately, so each one publishes its own
        /// message and the last one sets the final counters.
        /// </summary>
        private void revealRandomBoosterCards_OnComplete(List<RevealCardResponse> response)
        {
            foreach (RevealCardResponse revealCardResponse in response)
            {
                CardRevealed(revealCardResponse, true);
            }
        }

        /// <summary>
        /// The purchase's RevealLeft flag sets either one reveal or none. A SlotId of 0 or more
        /// ties the purchase to a slot, so that card is revealed at once, which spends the reveal
        /// just granted.
        /// </summary>
        private void OnAnotherTryBought(PaymentSuccessMessage<BuyAnotherTryResponse> message)
        {
            _boosterGameData.RevealsLeft = message.Response.Data.RevealLeft ? 1 : 0;
            _bus.Publish(new BoosterTryBoughtMessage(this));
            
            if (message.Response.Request is BuyAnotherTryRequest)
            {
                BuyAnotherTryRequest request = (BuyAnotherTryRequest) message.Response.Request;
                if (request.SlotId >= 0)
                {
                    RevealCard(request.SlotId);
                }
            }
        }
        
        private void OnBoosterBought(PaymentSuccessMessage<BuyBoosterResponse> message)
        {
            GetBoosterCount();
        }

        private void redeemCards_OnError(GalsaNia.Core.WebServices.WebError error)
        {
            Logger.Log("[Error:r]Error trying to redeem booster cards: " + error.message);
        }

        /// <summary>
        /// Publishes the redeemed cards as ICards, then requests the booster count again.
        /// </summary>
        private void redeemCards_OnComplete(List<VOCard> cards)
        {
            _bus.Publish(new BoosterClosedMessage(this, new List<ICard>(cards.Cast<ICard>())));
            GetBoosterCount();
        }
    }
}
