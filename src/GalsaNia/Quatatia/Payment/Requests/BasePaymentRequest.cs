/*
 * Runs one client-side payment through its stages. Execute validates the selected price, the
 * subclass's PerformPurchase makes the server call, and the result or fault callback feeds back
 * into success or failure handling. Balance, Bus and UserLevel must be set before Execute, since
 * validation and every popup rely on them. When several price options were given, the client
 * balance check is skipped. After a result, the server balance is applied, the response is linked
 * back to this request, and a success message or a failure popup is published. Confirmation popups
 * show the total price, route Yes to PerformPurchase, and route No or close to a cancel message.
 */
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Payment.Requests
{
    public abstract class BasePaymentRequest<TPaymentService, TResponse> : IPaymentRequest, IPaymentRequest<PaymentResponse> where TResponse : PaymentResponse
    {
        /// <summary>
        /// Multiplier on the unit price: a price of 30 with an amount of 2 means a total of 60.
        /// </summary>
        protected int _amount;
        protected bool _confirmPremiumCurrencyOnly;
        protected IEnumerable<IPrice> _priceOptions;
        protected IPrice _selectedPrice;
        /// <summary>
        /// Set only by the multi-price constructor, when more than one option exists.
        /// </summary>
        protected bool _skipValidateStep;

        /// <summary>
        /// With a single price the client balance check always runs during Execute.
        /// </summary>
        public BasePaymentRequest(IPrice price, int amount, TPaymentService paymentService)
        {
            SelectPrice(price);
            _amount = amount;
            Service = paymentService;
        }

        /// <summary>
        /// The prices must be non-empty, because First() throws otherwise. The first option is
        /// selected. Two prices set the skip flag, so there is no client balance check; a single
        /// price keeps the check.
        /// </summary>
        public BasePaymentRequest(IEnumerable<IPrice> prices, TPaymentService paymentService, int amount = 1)
        {
            _priceOptions = prices;
            _amount = amount;
            _skipValidateStep = (_priceOptions.Count() > 1);

            SelectPrice(_priceOptions.First());
            Service = paymentService;
        }

        /// <summary>
        /// Exposes the typed response through the interface as the base PaymentResponse.
        /// </summary>
        PaymentResponse IPaymentRequest<PaymentResponse>.Response
        {
            get
            {
                return this.Response;
            }
        }

        public IBalanceProvider Balance { get; set; }
        public IMessageBus Bus { get; set; }
        public TResponse Response { get; private set; }
        public TPaymentService Service { get; private set; }
        public IUserLevelProvider UserLevel { get; set; }

        /// <summary>
        /// Only starts the flow; the purchase continues through popup button handlers or service
        /// callbacks.
        /// </summary>
        public void Execute()
        {
            ValidatePrice();
        }

        protected virtual void OnFail(PaymentFailure paymentFailure)
        {
            OnFail(paymentFailure, null);
        }

        /// <summary>
        /// Starts with generic text. Connection and unlisted failures use the detail text when it
        /// is non-empty, a level failure uses the level text, and balance failures build a popup
        /// pointing to the bank. PaymentFailMessage is always published before whichever popup is
        /// chosen.
        /// </summary>
        protected virtual void OnFail(PaymentFailure paymentFailure, string detail)
        {
            string errorMessage = Loca.Get("purchase_fail_unknown"), errorTitle = Loca.Get("general_error");
            IPrice exchangePrice = null, balance = null;
            NotificationButton.NotificationDelegate buttonAction = null;
            string buttonText = "alert_button_ok";
            ShowPopupMessage popupMessage = null;
            switch (paymentFailure)
            {
                case (PaymentFailure.Connection):
                    Logger.Log("[Payment:r]Connection failure occured: " + detail);
                    if (detail != null && detail.Length > 0)
                    {
                        errorMessage = detail;
                    }
                    break;

                case (PaymentFailure.Balance):
                case (PaymentFailure.BalancePremium):
                    Logger.Log("[Payment:r]Insufficient balance!");
                    // Text keys are built from the lower-cased currency name of the selected
                    // price, so a balance failure requires _selectedPrice to be non-null.
                    errorTitle = Loca.Get("purchase_error_balance_" + _selectedPrice.Currency.ToString().ToLower() + "_title");
                    errorMessage = Loca.Get("purchase_error_balance_" + _selectedPrice.Currency.ToString().ToLower() + "_text");
                    buttonText = "alert_button_bank";

                    // The popup shows the total needed, price times amount, next to the player's
                    // current holdings in that currency.
                    exchangePrice = new SimplePrice(_selectedPrice.Price * _amount, _selectedPrice.Currency);
                    buttonAction = OnGotoBank;
                    balance = new VOPrice(0, Balance.Balance.GetBalance(_selectedPrice.Currency), _selectedPrice.Currency, 0, 0, string.Empty);

                    popupMessage = new ShowPopupMessage(this, 
                                new NotificationConfig(
                                    typeof(StandardNotification),
                                                               new[] { new NotificationButton(Loca.Get(buttonText), OnGotoBank) },
                                                               new StandardNotificationData
                                    {
                                        Title = errorTitle,
                                        Content = errorMessage,
                                        Icon = _selectedPrice.Currency == Currency.Default ? "collectMoney" : "icon_diamond",
                                        Price = balance,
                                        ExchangePrice = exchangePrice,
                                        ShowInForeignPark = true
                                    })
                                );
                    break;

                case (PaymentFailure.Level):
                    Logger.Log("[Payment:r]Level requirements not met!");
                    errorMessage = Loca.Get("purchase_fail_level");
                    break;

                default:
                    Logger.Log("[Payment:r]Error occured: " + paymentFailure + "! Detail: " + detail);
                    if (detail != null && detail.Length > 0)
                    {
                        errorMessage = detail;
                    }
                    break;
            }

            // Listeners hear about the failure before the popup is shown.
            Bus.Publish(new PaymentFailMessage<TResponse>(this));

            if (popupMessage != null)
            {
                Bus.Publish(popupMessage);
            }
            else
            {
                Bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, errorMessage, errorTitle));
            }
        }

        /// <summary>
        /// Passes no detail, so the popup shows the generic message. OnPurchasePerformed still
        /// runs, as it does for a failed result.
        /// </summary>
        protected virtual void OnPerformPurchaseFault(WebError error)
        {
            Logger.Log("[Payment:r]Purchase fault: " + error.message);
            OnFail(PaymentFailure.Connection);
            OnPurchasePerformed();
        }

        /// <summary>
        /// The server balance is written through the provider; with PaymentManager this publishes
        /// BalanceChanged. On success, OnPerformPurchaseSuccess runs before PaymentSuccessMessage,
        /// so subclass effects happen before listeners are notified. Both branches reach
        /// OnPurchasePerformed unless an override skips the base call.
        /// </summary>
        protected void OnPerformPurchaseResult(TResponse response)
        {
            Response = response;
            if (response.Balance != null)
            {
                Balance.Balance = response.Balance;
            }

            response.Request = this;

            if (response.Result == PaymentResultIdent.Success)
            {
                OnPerformPurchaseSuccess(response);
                Bus.Publish(new PaymentSuccessMessage<TResponse>(this, response));
            }
            else
            {
                OnFail(response.ErrorReason, response.Detail);
                OnPurchasePerformed();
            }
        }

        protected virtual void OnPerformPurchaseSuccess(TResponse response)
        {
            Logger.Log("[Payment:r]Payment successful!");
            OnPurchasePerformed();
        }

        /// <summary>
        /// Both cancel overloads only publish PaymentCanceledMessage and ignore the price.
        /// </summary>
        protected virtual void OnPopupCancel(INotification notification)
        {
            Bus.Publish(new PaymentCanceledMessage(this));
        }

        protected virtual void OnPopupCancel(INotification notification, IPrice price)
        {
            Bus.Publish(new PaymentCanceledMessage(this));
        }

        protected virtual void OnPopupConfirmation(INotification notification)
        {
            PerformPurchase();
        }

        /// <summary>
        /// The price argument is ignored, so the purchase uses the price that is currently
        /// selected.
        /// </summary>
        protected virtual void OnPopupConfirmation(INotification notification, IPrice price)
        {
            PerformPurchase();
        }

        /// <summary>
        /// Hook that runs after each result or fault.
        /// </summary>
        protected virtual void OnPurchasePerformed()
        {

        }

        /// <summary>
        /// By default the purchase is made immediately with no popup; overrides such as
        /// ExchangeMoneyRequest ask for confirmation first.
        /// </summary>
        protected virtual void OnValidatePriceSuccess()
        {
            PerformPurchase();
        }

        protected abstract void PerformPurchase();

        protected void SelectPrice(IPrice price)
        {
            _selectedPrice = price;
        }

        /// <summary>
        /// Closing the popup also cancels, through the OnClose handler.
        /// </summary>
        protected void ShowConfirmationPopup(string title, string content, string icon)
        {
            ShowConfirmationPopup(title, content, icon, new[] { new NotificationButton(Loca.Get("alert_button_yes"), OnPopupConfirmation), new NotificationButton(Loca.Get("alert_button_no"), OnPopupCancel) }, OnPopupCancel);
        }

        protected void ShowConfirmationPopup(string title, string content, ICard card, NotificationDelegate OnClose = null)
        {
            ShowConfirmationPopup(title, content, card, new[] { new NotificationButton(Loca.Get("alert_button_yes"), OnPopupConfirmation), new NotificationButton(Loca.Get("alert_button_no"), OnPopupCancel) }, OnClose);
        }

        protected void ShowConfirmationPopup(string title, string content, ICard card, List<PopupDisplayData> additionalData)
        {
            ShowConfirmationPopup(title, content, card, new[] { new NotificationButton(Loca.Get("alert_button_yes"), OnPopupConfirmation), new NotificationButton(Loca.Get("alert_button_no"), OnPopupCancel) }, additionalData);
        }

        /// <summary>
        /// The price shown is a clone of the selected price set to the total: 25 times an amount of
        /// 3 shows 75.
        /// </summary>
        protected virtual void ShowConfirmationPopup(string title, string content, string icon, NotificationButton[] buttons, NotificationDelegate OnClose = null)
        {
            var config = new NotificationConfig(typeof(StandardNotification), buttons, new StandardNotificationData
            {
                ShowInForeignPark = true,
                Title = title,
                OnClose = OnClose,
                Content = content,
                Icon = icon,
                Price = _selectedPrice.Clone().SetPrice(_selectedPrice.Price * _amount),
                Priority = PopupPriority.PRIORITY_USER_INTERACTION
            });

            Bus.Publish(new ShowPopupMessage(this, config));
        }

        protected virtual void ShowConfirmationPopup(string title, string content, ICard card, NotificationButton[] buttons, NotificationDelegate OnClose = null)
        {
            var config = new NotificationConfig(typeof(StandardNotification), buttons, new StandardNotificationData
            {
                ShowInForeignPark = true,
                Title = title,
                Content = content,
                Card = card,
                Price = _selectedPrice.Clone().SetPrice(_selectedPrice.Price * _amount),
                Priority = PopupPriority.PRIORITY_USER_INTERACTION,
                OnClose = OnClose
            });

            Bus.Publish(new ShowPopupMessage(this, config));
        }

        protected virtual void ShowConfirmationPopup(string title, string content, string icon, NotificationButton[] buttons, IPrice exchangePrice)
        {
            var config = new NotificationConfig(typeof(StandardNotification), buttons, new StandardNotificationData
            {
                ShowInForeignPark = true,
                Title = title,
                Content = content,
                Icon = icon,
                Price = _selectedPrice.Clone().SetPrice(_selectedPrice.Price * _amount),
                ExchangePrice = exchangePrice,
                Priority = PopupPriority.PRIORITY_USER_INTERACTION
            });

            Bus.Publish(new ShowPopupMessage(this, config));
        }

        /// <summary>
        /// The No button gets a null handler here, unlike the other defaults that route to
        /// OnPopupCancel.
        /// </summary>
        protected void ShowConfirmationPopup(string title, string content, string icon, IPrice exchangePrice)
        {
            ShowConfirmationPopup(title, content, icon, new[] { new NotificationButton(Loca.Get("alert_button_yes"), OnPopupConfirmation), new NotificationButton(Loca.Get("alert_button_no"), null) }, exchangePrice);
        }

        private void ShowConfirmationPopup(string title, string content, ICard card, NotificationButton[] notificationButton, List<PopupDisplayData> additionalData)
        {
            var config = new NotificationConfig(typeof(StandardNotification), notificationButton, new StandardNotificationData
            {
                ShowInForeignPark = true,
                Title = title,
                Content = content,
                Card = card,
                Price = _selectedPrice.Clone().SetPrice(_selectedPrice.Price * _amount),
                AdditionalData = additionalData,
                Priority = PopupPriority.PRIORITY_USER_INTERACTION
            });

            Bus.Publish(new ShowPopupMessage(this, config));
        }

        /// <summary>
        /// A missing price reports NoPriceSelected, which falls to the default branch of OnFail
        /// with no detail.
        /// </summary>
        protected void ValidatePrice()
        {
            if (_selectedPrice == null)
            {
                Logger.Log("[Payment:r]ValidatePrice(): price was null!");
                OnFail(PaymentFailure.NoPriceSelected);
                return;
            }

            if (_skipValidateStep)
            {
                OnValidatePriceSuccess();
            }
            else
            {
                // Validate price on client
                ValidatePriceOnClient();
            }
        }

        /// <summary>
        /// Ignores its price parameter and checks _selectedPrice. Missing providers report Invalid
        /// and then throw. With 100 default currency, a price of 30 and an amount of 4, the total
        /// of 120 is insufficient and reports Balance; a premium shortfall reports BalancePremium.
        /// Execute ignores the returned value.
        /// </summary>
        protected virtual bool ValidatePriceOnClient(IPrice price = null)
        {
            if (UserLevel == null || Balance == null)
            {
                OnFail(PaymentFailure.Invalid);
                throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
            }

            SimplePrice total = new SimplePrice(_selectedPrice.Price * _amount, _selectedPrice.Currency);

            if (!Balance.Balance.IsSufficient(total))
            {
                OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
                return false;
            }

            OnValidatePriceSuccess();
            return true;
        }

        // Goto Bank Page Handler
        private void OnGotoBank(INotification not)
        {
            // Gets the bus from the ServiceLocator rather than from the Bus property.
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Navigate(this, typeof(BankWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null, true));
        }
    }
}
