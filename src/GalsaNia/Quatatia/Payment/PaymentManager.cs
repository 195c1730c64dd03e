/*
 * Keeps the player's currency balance and the catalogue of buy options, and runs payment requests.
 * On initialization it hooks the user service's balance events and game-resume messages, then
 * starts a balance fetch and a buy-options fetch. The service marks itself initialized through
 * CheckInitComplete, and only once the balance has arrived and at least the target number of
 * options has been parsed. Every balance change goes through the Balance setter, which publishes
 * BalanceChanged on the bus, whether the new balance came from the server or from a local delta.
 * Requests passed to ExecuteRequest first get the level provider, this manager as balance
 * provider, and the bus. A backend notification handler grants any cards included with a
 * successful payment and returns the popup config for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment.Notifications;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;


namespace GalsaNia.Quatatia.Payment
{
    public class PaymentManager : InitializableService, IBalanceProvider, IPaymentManager
    {
        /// <summary>
        /// This constructor leaves _userService and PaymentService null, so initializing would
        /// throw a NullReferenceException.
        /// </summary>
        public PaymentManager(IMessageBus bus) : base(bus)
        {
            _bus = bus;
            Balance = new Balance();
        }

        /// <summary>
        /// The payment-successful handler is registered here at construction, so it does not depend
        /// on InitializeSelf or DeInitializeSelf being called.
        /// </summary>
        public PaymentManager(PaymentService paymentService, UserService userService, IUserLevelProvider levelProvider, IMessageBus bus, IBackendNotificationManager notifications, ILocalization loca) : base(bus)
        {
            PaymentService = paymentService;
            _userService = userService;
            _levelProvider = levelProvider;
            _bus = bus;
            _loca = loca;
            Balance = new Balance();
            notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_PAYMENT_SUCCESSFUL, OnPaymentSuccessful);
        }

        public const string FINISH_BUILDING_FEE = "finish_building_fee";
        public const string COMPLETE_FRIEND_JOBS = "complete_friend_jobs";
        public const string COMPLETE_ALL_FRIEND_JOBS = "complete_all_friend_jobs";
        public const string CREATE_GUILD = "create_guild";
        public const string RESET_BREEDING_TASK = "reset_breeding_task";

        public override InitPriority Priority { get { return InitPriority.PriorityServices; } }
        public PaymentService PaymentService { get; private set; }

        public IBalance Balance
        {
            get
            {
                return _balance;
            }
            // Publishes on every assignment, even when the values are unchanged, so both
            // UpdateBalance and a server refresh notify listeners.
            set
            {
                _balance = value;
                _bus.Publish(new BalanceChanged(this, _balance));
            }
        }

        protected override IEnumerable<IInitializable> Dependencies
        {
            get
            {
                return new List<IInitializable>() { _loca };
            }
        }

        /// <summary>
        /// Balance handlers are attached before RefreshBalance runs, so the reply to that request
        /// reaches getBalance_OnComplete. The resume subscription is handed to the base class for
        /// cleanup, while the getBalance handlers are removed by hand in DeInitializeSelf.
        /// </summary>
        protected override void InitializeSelf()
        {
            Logger.Log("Init Payment");
            _userService.getBalance.OnComplete += getBalance_OnComplete;
            _userService.getBalance.OnError += getBalance_OnError;
            AddSubscribtionForCleanup(_bus.Subscribe<GameResumedMessage>(OnGameResumed));

            RefreshBalance();
            RefreshBuyOptions();
        }

        protected override void DeInitializeSelf()
        {
            _userService.getBalance.OnComplete -= getBalance_OnComplete;
            _userService.getBalance.OnError -= getBalance_OnError;
        }

        private void OnGameResumed(GameResumedMessage msg)
        {
            RefreshBalance();
        }

        /// <summary>
        /// Throws both before the buy options have loaded and for an unknown identifier; callers
        /// can check HasBuyOption first to avoid the exception.
        /// </summary>
        public IPrice GetBuyOption(string identifier)
        {
            if (_buyOptions == null || !_buyOptions.ContainsKey(identifier))
            {
                throw new Exception("Unknown BuyOption " + identifier);
            }
            return _buyOptions[identifier];
        }

        public bool HasBuyOption(string identifier)
        {
            return _buyOptions != null && _buyOptions.ContainsKey(identifier);
        }

        /// <summary>
        /// The dependencies have to be injected before Execute, because the request's client-side
        /// validation throws when UserLevel or Balance is null and its popups publish on Bus.
        /// </summary>
        public void ExecuteRequest(IPaymentRequest request)
        {
            request.UserLevel = _levelProvider;
            request.Balance = this;
            request.Bus = _bus;

            request.Execute();
        }

        public void RefreshBalance()
        {
            _userService.GetBalance();
        }

        /// <summary>
        /// Builds a new Balance rather than changing the old one, so the setter fires. Each
        /// currency gets its delta added: 500 default and 20 premium with a change of -150 and 0
        /// gives 350 and 20.
        /// </summary>
        public void UpdateBalance(IBalanceChange change)
        {
            Balance = new Balance(
                _balance.GetBalance(Currency.Default) + change.GetBalanceChange(Currency.Default),
                _balance.GetBalance(Currency.Premium) + change.GetBalanceChange(Currency.Premium)
                );
        }

        /// <summary>
        /// The target is one option, and getBuyOptions_OnComplete counts every parsed token.
        /// Initialization therefore needs at least one option in the response; an empty list leaves
        /// the target unmet. No identifier is passed for the fetch.
        /// </summary>
        private void RefreshBuyOptions()
        {
            _buyOptionsToLoad = 1;
            PaymentService.GetBuyOptions(null, getBuyOptions_OnComplete, getBuyOptions_OnError);
        }

        /// <summary>
        /// The !IsInitialized guard makes the balance refreshes that follow a game resume do
        /// nothing here once the service is initialized.
        /// </summary>
        private void CheckInitComplete()
        {
            if (!IsInitialized && _balanceLoaded && _buyOptionsLoaded >= _buyOptionsToLoad)
            {
                IsInitializedSelf = true;
            }
        }

        /// <summary>
        /// Only logs. _balanceLoaded stays false, so initialization can complete only after a later
        /// successful fetch, for example the one a game resume triggers.
        /// </summary>
        private void getBalance_OnError(WebError error)
        {
            Logger.Log("[Payment:r]Could not retrieve balance: " + error.message);
        }

        private void getBalance_OnComplete(Balance response)
        {
            Logger.Log("[Payment:r]Balance received: " + response.BalanceDefault + ", " + response.BalancePremium);
            Balance = response;
            _balanceLoaded = true;
            CheckInitComplete();
        }

        /// <summary>
        /// A failed fetch is ignored here, and _buyOptionsLoaded stays below its target.
        /// </summary>
        private void getBuyOptions_OnError(WebError error)
        {
        }

        /// <summary>
        /// The dictionary is created lazily. A repeated identifier overwrites the earlier entry but
        /// still increments the counter, so two tokens with the same identifier count as two loaded
        /// options.
        /// </summary>
        private void getBuyOptions_OnComplete(GetBuyOptionsResponse response)
        {
            if (_buyOptions == null)
            {
                _buyOptions = new Dictionary<string, VOBuyOption>();
            }
            foreach (Newtonsoft.Json.Linq.JToken item in response)
            {
                VOBuyOption buyOption = VOBuyOption.FromToken(item);
                _buyOptions[buyOption.Identifier] = buyOption;

                _buyOptionsLoaded++;
            }

            if (_buyOptionsLoaded >= _buyOptionsToLoad)
            {
                CheckInitComplete();
            }
        }

        /// <summary>
        /// Reads the "cards" parameter, resolves each entry to a card, grants all of them, and
        /// returns a popup config. The "amount" parameter is inserted into the text under the
        /// "premium" placeholder; an amount of 50 becomes "50". With no "cards" parameter the popup
        /// still shows, with an empty card list.
        /// </summary>
        private NotificationConfig OnPaymentSuccessful(VOBackendNotification notification)
        {
            var cardManager = ServiceLocator.Instance.GetService<ICardManager>();

            var cards = new List<ICard>();

            if (notification.Params["cards"] != null)
            {
                // Each entry's string form goes through int.Parse. All lookups finish before the
                // loop below adds any card, so a non-numeric id throws before any card is granted.
                var cardIds = notification.Params["cards"].Values<object>().ToArray();
                foreach (var cardId in cardIds)
                {
                    cards.Add(cardManager.GetCard(int.Parse(cardId.ToString())));
                }

                foreach (var card in cards)
                {
                    cardManager.AddCard(card);
                }
            }

            return new NotificationConfig(typeof(PaymentSuccessfulNotification), new[] { new NotificationButton(_loca.GetString("alert_button_ok")) },
                                          new Assets.Quatatia.Payment.Notifications.PaymentSuccessfulNotificationData {
                                                Cards = cards,
                                                Title = _loca.GetString("payment_successful_popup_title"),
                                                Content = _loca.GetString("payment_successful_popup_text", "premium", notification.Params.Value<int>("amount") + string.Empty),
                                                Icon = "icon_diamond",
                                                CardsTitle = _loca.GetString("payment_successful_popup_label_cards"),
                                                Id = notification.Id,
                                                Priority = PopupPriority.PRIORITY_EXTERNAL
                                                });
        }

        /// <summary>
        /// Backend notification type id handled by OnPaymentSuccessful.
        /// </summary>
        private const int EN_NOTIFICATION_TYPE_PAYMENT_SUCCESSFUL = 170;
        private UserService _userService;
        private IUserLevelProvider _levelProvider;
        protected IMessageBus _bus;
        private Dictionary<string, VOBuyOption> _buyOptions;
        /// <summary>
        /// Initialization progress: the balance flag is set on the first successful fetch, and the
        /// options counter is compared against _buyOptionsToLoad.
        /// </summary>
        private bool _balanceLoaded = false;
        private int _buyOptionsLoaded = 0;
        private int _buyOptionsToLoad = 0;
        private IBalance _balance;
        private ILocalization _loca;
    }
}
