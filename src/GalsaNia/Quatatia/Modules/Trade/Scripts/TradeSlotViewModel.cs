/*
 * Displays one trade slot, either as an active offer with its two cards, partner, state text and
 * countdown, or as an empty slot with its price. Setting TradeSlot redraws everything through
 * Refresh. A timer started in Init rewrites only the state and remaining-time text on each tick.
 * Refresh reads Selectable, so Selectable has to be set before TradeSlot for the empty-slot frame
 * to match.
 */
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradeSlotViewModel : ViewModelBehavior
    {
        public CardImage OfferCardImage;
        public CardImage RequestCardImage;
        public UILabel TradeType;
        public UILabel TradeInfo;
        public UIButton CancelButton;
        public CurrencyLabel CurrencyLabel;
        public GameObject Occupied;
        public GameObject Empty;
        public UISprite Frame;
        public ToolTip ToolTip;
        private VOTradeSlot<ICard> _tradeSlot;
        private ILocalization _loca;

        protected override void registerServices()
        {
            base.registerServices();
            _loca = _serviceLocator.GetService<ILocalization>();
        }
        
        public bool Selectable { get; set; }
        public VOTradeSlot<ICard> TradeSlot
        {
            get { return _tradeSlot; }
            set
            {
                _tradeSlot = value;
                Refresh();
            }
        }

        protected override void Init()
        {
            base.Init();

           // Starts the periodic tick that calls UpdateRemainingTime through OnTimerTick.
           StartTimer(1f);
        }

        protected override void OnTimerTick()
        {
            base.OnTimerTick();
            UpdateRemainingTime();
        }

        void UpdateRemainingTime()
        {
            // With no slot or no offer, the text is left unchanged, so empty slots show no
            // countdown.
            if (TradeSlot == null)
            {
                return;
            }
            if (TradeSlot.Offer != null)
            {
                // Known states choose a localized text with the remaining seconds formatted into
                // "time"; any other state string is shown as it is.
                switch (TradeSlot.Offer.State)
                {
                    case "new":
                        TradeInfo.text = _loca.GetString("trade_active_time_left",
                            "time", DateUtils.timeString(TradeSlot.Offer.ExpirationDeltaTime.GetRemainingSeconds()));
                        break;
                    case "accepted":
                        TradeInfo.text = _loca.GetString("trade_slot_occupied",
                            "time", DateUtils.timeString(TradeSlot.Offer.ExpirationDeltaTime.GetRemainingSeconds()));
                        break;
                    case "canceled":
                        TradeInfo.text = _loca.GetString("trade_slot_canceled",
                            "time", DateUtils.timeString(TradeSlot.Offer.ExpirationDeltaTime.GetRemainingSeconds()));
                        break;
                    default:
                        TradeInfo.text = TradeSlot.Offer.State;
                        break;
                }
            }
        }


        void Refresh()
        {
            if (TradeSlot == null)
            {
                return;
            }
            if (TradeSlot.Offer != null)
            {           
                // A card carrying CardPartInfo is shown as its RedeemCard; any other card is shown
                // unchanged. The request below follows the same rule.
                OfferCardImage.Card = TradeSlot.Offer.Offer.HasCardInfo<CardPartInfo>() ? TradeSlot.Offer.Offer.GetCardInfo<CardPartInfo>().RedeemCard : TradeSlot
                    .Offer.Offer;
                RequestCardImage.Card = TradeSlot.Offer.Request.HasCardInfo<CardPartInfo>() ? TradeSlot.Offer.Request.GetCardInfo<CardPartInfo>().RedeemCard : TradeSlot.Offer.Request;

                // A null Username means the offer is open to any partner.
                TradeType.text = TradeSlot.Offer.Username != null
                                     ? _loca.GetString("trade_slot_partner", "name", TradeSlot.Offer.Username)
                                     : _loca.GetString("trade_slot_partner_any");
                UpdateRemainingTime();
                
                // Only offers still in state "new" show the cancel button.
                CancelButton.gameObject.SetActive(TradeSlot.Offer.State == "new");

                Occupied.SetActive(true);
                Empty.SetActive(false);

                if (ToolTip != null && TradeSlot.Offer.Offer != null && TradeSlot.Offer.Request != null )
                {
                    // Checks the card actually displayed, after the RedeemCard substitution; a
                    // random request gets the tooltip text that names only the offer.
                    if (RequestCardImage.Card is VORandomCard)
                    {
                        ToolTip.Text = Loca.Get("tt_trade_slot_any", "offer", TradeSlot.Offer.Offer.Translation);
                    }
                    else
                    {
                        ToolTip.Text = Loca.Get("tt_trade_slot", "offer", TradeSlot.Offer.Offer.Translation, "request", TradeSlot.Offer.Request.Translation);
                    }
                }
            }
            else
            {
                if (ToolTip != null)
                {
                    ToolTip.Text = Loca.Get("tt_trade_slot_any");
                }
                // An empty slot shows the price stored on the slot.
                CurrencyLabel.Price = TradeSlot.Price;

                Occupied.SetActive(false);
                Empty.SetActive(true);

                // The frame is fully visible when the slot is selectable and invisible otherwise.
                Frame.alpha = Selectable ? 1 : 0;
            }
        }
    }
}
