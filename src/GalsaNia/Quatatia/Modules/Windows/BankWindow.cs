/*
 * Converts premium currency into dollars. The amount is picked with arrow buttons or typed into
 * the input, CalcMoney clamps it to the premium balance and shows its dollar value, and Exchange
 * submits it to the payment manager. Services are resolved in registerServices, and Init reads the
 * conversion factor and sets the arrow states.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Windows
{
    public class BankWindow : BaseWindow
    {
        public const string EXCHANGE = "exchange";

        public UILabel ExchangeLabel;
        public UIButton ExchangeButton;
        public UIButton IncreaseButton;
        public UIButton DecreaseButton;
        public UIInput Input;

        private IPaymentManager _paymentManager;
        private IBalanceProvider _balanceProvider;

        /// <summary>
        /// Premium amount chosen for exchange, kept between 0 and the premium balance by CalcMoney
        /// and the arrow states.
        /// </summary>
        private int _exchangePremium;
        private IGameConstants _gameConstants;

        private float _premiumToDollarFactor;

        public override void OnAwake()
        {
            base.OnAwake();
            // Stays disabled until CalcMoney sees a positive amount.
            ExchangeButton.isEnabled = false;
        }

        protected override void registerServices()
        {
            base.registerServices();
            _paymentManager = _serviceLocator.GetService<IPaymentManager>();
            _balanceProvider = _serviceLocator.GetService<IBalanceProvider>();
            _gameConstants = _serviceLocator.GetService<IGameConstants>();
        }

        protected override void Init()
        {
            base.Init();
            Input.value = "0";
            _premiumToDollarFactor = _gameConstants.GetNumber("premium_to_dollar_factor");
            UpdateArrows();
        }

        /// <summary>
        /// These change the input text and arrow states only; the dollar label and exchange button
        /// are updated only in CalcMoney.
        /// </summary>
        public void IncreaseMoney()
        {
            _exchangePremium++;
            Input.value = _exchangePremium.ToString();
            UpdateArrows();
        }

        public void DecreaseMoney()
        {
            _exchangePremium--;
            Input.value = _exchangePremium.ToString();
            UpdateArrows();
        }

        /// <summary>
        /// Empty input, or text that does not parse, counts as 0. An amount above the balance is
        /// clamped, so with a balance of 5, typing 12 gives 5. A negative amount becomes 0 without
        /// rewriting the input. With a factor of 2, an amount of 3 shows 6.
        /// </summary>
        public void CalcMoney()
        {
            string premiumString = Input.value;
            if (premiumString == string.Empty)
            {
                premiumString = "0";
            }
            int.TryParse(premiumString, out _exchangePremium);

            if (_exchangePremium > _balanceProvider.Balance.GetBalance(Currency.Premium))
            {
                _exchangePremium = _balanceProvider.Balance.GetBalance(Currency.Premium);
                Input.value = _exchangePremium.ToString();
            }
            else if (_exchangePremium > 0)
            {
                Input.value = _exchangePremium.ToString();
            }

            if (_exchangePremium < 0)
            {
                _exchangePremium = 0;
            }

            ExchangeLabel.text = (_exchangePremium * _premiumToDollarFactor).ToString();

            ExchangeButton.isEnabled = _exchangePremium > 0;
        }

        /// <summary>
        /// Clears a lone "0" so typed digits do not get appended to it.
        /// </summary>
        public void OnInputClicked()
        {
            if (Input.value == "0")
            {
                Input.value = string.Empty;
            }
        }

        /// <summary>
        /// Sends the chosen amount and the factor with the "exchange" buy option, then resets the
        /// window to 0 without looking at any result of the request.
        /// </summary>
        public void Exchange()
        {
            IPrice price = _paymentManager.GetBuyOption(EXCHANGE);

            ExchangeMoneyRequest request = new ExchangeMoneyRequest(price, _exchangePremium, _paymentManager.PaymentService, _premiumToDollarFactor);
            _paymentManager.ExecuteRequest(request);
            _exchangePremium = 0;
            Input.value = 0.ToString();
            UpdateArrows();
        }

        private void UpdateArrows()
        {
            // Increasing is allowed only while the amount is below the premium balance, and
            // decreasing only above 0.
            IncreaseButton.isEnabled = _exchangePremium < _balanceProvider.Balance.GetBalance(Currency.Premium);
            DecreaseButton.isEnabled = _exchangePremium > 0;
        }

        /// <summary>
        /// Closes this window before opening the payment screen.
        /// </summary>
        public void BuyPremium()
        {
            _bus.Publish(new Navigate(this, GetType(), NavigateAction.Close, WindowMode.FullyModal));
            PaymentController.Instance.Open();
        }
    }
}
