/*
 * Converts premium currency into default currency. After the client balance check it asks for
 * confirmation, showing the default currency to be received, and on Yes sends the amount to the
 * exchange-money call. The result and any fault go through the base handlers.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.WebServices;
using System;

namespace GalsaNia.Quatatia.Payment.Requests
{
    public class ExchangeMoneyRequest : BasePaymentRequest<PaymentService, ExchangeMoneyResponse>
    {
        public ExchangeMoneyRequest(IPrice price, int amount, PaymentService paymentService, float premiumToDollarFactor) : base(price, amount, paymentService)
        {
            _premiumToDollarFactor = premiumToDollarFactor;
        }

        protected override void OnValidatePriceSuccess()
        {
            // Received amount is price times factor times amount, truncated to an int: 1 × 2.5 × 3
            // gives 7.5, which becomes 7.
            VOPrice exchangePrice = new VOPrice(0, (int)(_selectedPrice.Price * _premiumToDollarFactor * _amount), Currency.Default, 0, 0, string.Empty);
            // The text uses amount times factor without the price, for example "7.5 " followed by
            // the localized default currency name.
            var item = (_amount * _premiumToDollarFactor) + " " + Loca.Get("currency_" + Currency.Default.ToString().ToLower());
            ShowConfirmationPopup(Loca.Get("purchase_exchange_money_title"), Loca.Get("purchase_exchange_money_content",
                                  "item", item, "price", _amount + string.Empty,
                                  "currency", Loca.Get("currency_" + Currency.Premium.ToString().ToLower())),
                                  "trade", exchangePrice);
        }

        protected override void PerformPurchase()
        {
            // Sends the amount, not the selected price.
            Service.ExchangeMoney(_amount, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }

        /// <summary>
        /// Default currency per premium unit, supplied by the caller.
        /// </summary>
        private float _premiumToDollarFactor;
    }
}
