/*
 * Popup for selling copies of a card, or for animal cards, optionally releasing them for XP.
 * ProcessData fills labels and images, sizes the slider and then marks the view initialized;
 * before that, every input handler returns without effect. The slider, the +/- buttons and typed
 * text all route through ChangeSellAmount. It clamps SellAmount to 1..Card.Count and refreshes the
 * slider, input text, arrow buttons and reward.
 */
using System;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.CardParts;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
    public class SellCardNotification : AbstractNotification<SellCardNotificationData>
    {
        public UILabel       TitleLabel;
        public UILabel       SellAmountLabel;
        public UISlider      Slider;
        public UILabel       SelectOptionLabel;
        public UILabel       SelectAmountLabel;
        public UILabel       RewardTitleLabel;
        public UILabel       SliderMinLabel;
        public UILabel       SliderMaxLabel;
        public UIInput       AmountInput;
        public UIButton      IncreaseButton;
        public UIButton      DecreaseButton;
        public ICard         Card;
        public UILabel       RewardLabel;
        public UISprite      RewardMoneyIcon;
        public UISprite      RewardXpIcon;
        public GameObject    SellOptions;
        public UIToggle      SellToggle;
        public UIToggle      ReleaseToggle;
        public CardImage     CardImage;
        public UISprite      IconBackground;

        /// <summary>
        /// Number of cards chosen; ChangeSellAmount keeps it between 1 and Card.Count.
        /// </summary>
        [HideInInspector] public int SellAmount;

        private bool _initialized;
        private IGameConstants _constants;

        protected override void registerServices()
        {
            base.registerServices();
            this._constants = _serviceLocator.GetService<IGameConstants>();
        }

        protected override void ProcessData(SellCardNotificationData data)
        {
            this.Card 				= data.Card;
            this.SellAmount         = 1;
            // One slider step per card. With Count 1, UpdateSlider keeps the slider at 0.
            this.Slider.numberOfSteps = this.Card.Count;
            // Overwritten by UpdateSlider below, which moves the slider to the position for
            // SellAmount 1, i.e. 0.
            this.Slider.value       = 1f;
            this.SellAmountLabel.text = this.Card.Count.ToString();
            this.TitleLabel.text    = Card.type == CardType.Animal ?
                Loca.Get("popup_remove_animal_title") : Loca.Get("popup_sell_card_title");

            if (this.CardImage != null)
            {
                // The card image is hidden first and shown again only when a card is present; the
                // icon background stays on unless the card, or the card a card part redeems, is an
                // animal.
                this.CardImage.gameObject.SetActive(false);
            }

            if (IconBackground != null)
            {
                IconBackground.gameObject.SetActive(true);
            }
            
            if (this.CardImage != null && this.Card != null)
            {
                this.CardImage.gameObject.SetActive(true);
                this.CardImage.Card = this.Card;

                var animal = Card.type == CardType.Animal;
                var animalCard = data.Card.HasCardInfo<CardPartInfo>() &&
                        data.Card.GetCardInfo<CardPartInfo>().RedeemCard.type == CardType.Animal;
                if (IconBackground != null)
                {
                    if (animal || animalCard)
                    {
                        IconBackground.gameObject.SetActive(false);
                    }
                }

            }

            if (Card.type == CardType.Animal)
            {
                SellOptions.SetActive(true);
                // Animal cards add an option step first, so the amount and reward headers shift to
                // steps 2 and 3.
                SelectOptionLabel.text = Loca.Get("sell_card_options_header", "stepNumber", "1");
                SelectAmountLabel.text = Loca.Get("sell_card_amount_header", "stepNumber", "2");
                RewardTitleLabel.text = Loca.Get("sell_card_reward_header", "stepNumber", "3");
            }
            else
            {
                SellOptions.SetActive(false);
                SelectAmountLabel.text = Loca.Get("sell_card_amount_header", "stepNumber", "1");
                RewardTitleLabel.text = Loca.Get("sell_card_reward_header", "stepNumber", "2");
            }

            if (SellToggle.gameObject.activeInHierarchy && ReleaseToggle.gameObject.activeInHierarchy)
            {
                // Selling is the default whenever both toggles are visible.
                SellToggle.value = true;
            }
            
            _initialized = true;
            UpdateSlider();
            UpdateLabel();
            UpdateArrows();
            UpdateReward();
        }

        public void OptionSelected()
        {
            UpdateReward();
        }

        private void UpdateReward()
        {
            if (!_initialized)
            {
                return;
            }
            if (SellToggle.value || Card.type != CardType.Animal)
            {
                // Non-animal cards are always forced to sell. Example: SellAmount 3, SellPrice
                // 100, factor 2, stack_size 4 gives 3*(200/4) = 150, truncated to int.
                SellToggle.value = true;
                RewardLabel.text = string.Concat(
                    (int)(SellAmount * (Card.Price.SellPrice * _constants.GetNumber("sell_price_factor")/Card.stack_size)), string.Empty);
                RewardMoneyIcon.gameObject.SetActive(true);
                RewardXpIcon.gameObject.SetActive(false);
            }
            else if (ReleaseToggle.value)
            {
                // XP per stack times the amount, e.g. ReleaseXp 10, stack_size 5, SellAmount 3
                // gives 6. If neither toggle is on, the label keeps its last text.
                RewardLabel.text = string.Concat(
                    SellAmount * (Card.ReleaseXp / Card.stack_size), string.Empty);
                RewardMoneyIcon.gameObject.SetActive(false);
                RewardXpIcon.gameObject.SetActive(true);
            }
        }

        public void ChangeSellAmount(bool absoluteValue, int value)
        {
            ChangeSellAmount(absoluteValue, value, true, true);
        }

        private void ChangeSellAmount(bool absoluteValue, int value, bool updateSlider, bool updateLabel)
        {
            if (!_initialized)
            {
                return;
            }
            int newValue = 0;
            if (absoluteValue)
            {
                newValue = value;
            }
            else
            {
                newValue = value + SellAmount;
            }

            // Example: Count 4 with SellAmount 4 and +1 stays at 4, and a typed 0 becomes 1.
            if (newValue > Card.Count)
            {
                newValue = Card.Count;
            }
            else if (newValue < 1)
            {
                newValue = 1;
            }

            SellAmount = newValue;
            // Slider-driven changes pass false here, so the slider's own position is not reset
            // from its callback.
            if (updateSlider)
            {
                UpdateSlider();
            }
            UpdateLabel();
            UpdateReward();
            UpdateArrows();
        }

        private void UpdateLabel()
        {
            AmountInput.value = string.Empty + SellAmount;
        }

        private void UpdateArrows()
        {
            IncreaseButton.isEnabled = SellAmount < Card.Count;
            DecreaseButton.isEnabled = SellAmount > 1;
        }

        private void UpdateSlider()
        {
            // Step width is 1/(steps-1), e.g. 5 steps give 0.25, so SellAmount 3 sits at 0.5.
            var steps = Slider.numberOfSteps > 1 ? 1 / ((float)Slider.numberOfSteps - 1) : 0f;
            Slider.value = (float)steps * (SellAmount-1);
            SliderMinLabel.text = string.Concat(1, string.Empty);
            SliderMaxLabel.text = string.Concat(Card.Count, string.Empty);
        }

        public void SliderSellAmountChanged()
        {
            if (!_initialized)
            {
                return;
            }
            int newValue = 0;
            // The far end maps straight to Count. Otherwise, e.g. 5 steps at value 0.5 gives
            // floor(2.5)+1 = 3.
            if (Slider.value == 1f)
            {
                newValue = Card.Count;
            }
            else
            {
                newValue = (int)Math.Floor(Slider.value * Slider.numberOfSteps) + 1;
            }
            ChangeSellAmount(true, newValue, false, true);
        }

        public void IncreaseSellAmount()
        {
            ChangeSellAmount(false, 1);
        }

        public void DecreaseSellAmount()
        {
            ChangeSellAmount(false, -1);
        }

        public void CalcSellAmount()
        {
            if (!_initialized)
            {
                return;
            }
            var curValue = 0;
            // An unparseable text leaves 0, which ChangeSellAmount raises to 1.
            Int32.TryParse(AmountInput.value, out curValue);
            ChangeSellAmount(true, curValue, true, false);
            if (curValue != SellAmount)
            {
                UpdateLabel();
            }
        }   
    }
}
