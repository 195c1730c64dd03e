/*
 * Shows a single VOReward in the UI and plays its spawn animation. Assigning Reward stores it and
 * at once runs Refresh, which shows or hides the card view, backgrounds, icons and labels for the
 * reward's kind and fills the tooltip text. SpawnReward puts the scale and alpha tweens at their
 * start, and after the given delay a coroutine enables them and plays them forward.
 * OnSpawnTweenFinished then pins both tweens at their end state and plays the particle effect.
 * registerServices must have run before a CardReward is assigned, because Refresh looks the card
 * up through the card manager that method resolves.
 */
namespace GalsaNia.Quatatia.Modules.Rewards
{
    using System.Collections;

    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.Cards;
    using GalsaNia.Quatatia.Modules.ToolTips;
    using GalsaNia.Quatatia.Services;

    using UnityEngine;

    /// <summary>
    /// Represents the UI for <see cref="VOReward"/>.
    /// </summary>
    public class RewardViewModel : ViewModelBehavior
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the reward.
        /// </summary>
        /// <value>The reward.</value>
        public VOReward Reward
        {
            get
            {
                return this._reward;
            }

            set
            {
                // Refresh runs on every assignment, including null or the same reward again, so
                // the view always matches the value stored here.
                this._reward = value;
                this.Refresh();
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Resets the tween animations to their start states.
        /// </summary>
        public void Reset()
        {
            // Sampling at factor 1 with the finished flag leaves the reward at the tweens' end
            // values, full scale and alpha. Disabling the tweens afterwards stops them from moving
            // it again.
            this.SpawnTweenScale.Sample(1.0f, true);
            this.SpawnTweenScale.enabled = false;
            this.SpawnTweenAlpha.Sample(1.0f, true);
            this.SpawnTweenAlpha.enabled = false;
        }

        /// <summary>
        /// Spawns the reward after some time.
        /// </summary>
        /// <param name="delay">The delay.</param>
        public void SpawnReward(float delay)
        {
            // Factor 0 puts both tweens at their start values, and disabling them keeps them
            // there, so the reward stays in its pre-spawn state during the delay.
            this.SpawnTweenScale.Sample(0, false);
            this.SpawnTweenScale.enabled = false;
            this.SpawnTweenAlpha.Sample(0, false);
            this.SpawnTweenAlpha.enabled = false;

            // Calling this again before the delay ends starts another coroutine. The earlier one
            // is not stopped and still plays the tweens when its own delay runs out.
            StartCoroutine(this.DelayedSpawnReward(delay));
        }

        /// <summary>
        /// Starts the tween animations after a delay.
        /// </summary>
        /// <param name="delay">The delay.</param>
        private IEnumerator DelayedSpawnReward(float delay)
        {
            yield return new WaitForSeconds(delay);

            // Each tween is enabled before PlayForward, so both animate together from the start
            // state sampled in SpawnReward.
            this.SpawnTweenScale.enabled = true;
            this.SpawnTweenScale.PlayForward();

            this.SpawnTweenAlpha.enabled = true;
            this.SpawnTweenAlpha.PlayForward();
        }

        /// <summary>
        /// Called when [spawn tween finished].
        /// </summary>
        public void OnSpawnTweenFinished()
        {
            // Reset runs first so both tweens rest at their end state before the effect plays.
            this.Reset();
            this.SpawnEffect.Play();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Registers the services.
        /// </summary>
        protected override void registerServices()
        {
            base.registerServices();
            // Cached for Refresh, which needs it to turn a CardReward's card id into the card
            // shown by Card.
            this._cardManager = this._serviceLocator.GetService<ICardManager>();
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Applies the reward.
        /// </summary>
        private void Refresh()
        {
            // A null reward hides the whole object and returns early, leaving every child widget
            // and the tooltip as they were.
            if (this.Reward == null)
            {
                this.gameObject.SetActive(false);
                return;
            }

            this.gameObject.SetActive(true);
            // Card rewards are recognised by their runtime class, while every other branch below
            // keys off the Type property.
            if (this.Reward is CardReward)
            {
                // handle card
                var card = (this.Reward as CardReward).Value;
                this.Card.Card = this._cardManager.GetCard(card.Id);
                this.Card.gameObject.SetActive(true);
                this.WhiteBackground.gameObject.SetActive(true);
                this.DarkBackground.gameObject.SetActive(false);
                // If the lookup still contains "_description", it is treated as having no
                // description, and the tooltip shows only the card's translation. Otherwise the
                // tooltip is the translation, the tooltip body keyword and the description, joined
                // in that order.
                string description = Loca.Get(card.name + "_description");
                this.ToolTip.Text = card.Translation
                                    + (description.Contains("_description")
                                           ? string.Empty
                                           : ToolTip.ToolTipBodyKeyword + description);
            }
            else
            {
                // Non-card rewards show the dark background and hide the card. The tooltip is
                // overwritten below only for Premium, Xp, Money and RandomCardLevel, so other
                // types keep whatever text it already held.
                this.DarkBackground.gameObject.SetActive(true);
                this.WhiteBackground.gameObject.SetActive(false);
                this.Card.gameObject.SetActive(false);
            }

            // Each optional widget is null-checked, so a prefab may leave any of them unassigned.
            if (this.BigIconContainer != null)
            {
                string backgroundId = null;
                // Hidden first so that it stays off for every reward that is not a booster of
                // value 1, 2 or 3.
                this.BigIconContainer.gameObject.SetActive(false);
                if (this.Reward.Type == RewardType.Booster)
                {
                    // Booster, Premium, Xp and Money rewards are cast to IntReward. Any other
                    // subtype carrying one of these types makes the cast throw
                    // InvalidCastException.
                    var intReward = (IntReward)this.Reward;

                    // The value picks the sprite: 1 is bronze, 2 is silver and 3 is gold. Any
                    // other value leaves backgroundId null and the container hidden.
                    if (intReward.Value == 1)
                    {
                        backgroundId = "bronze_booster";
                    }
                    else if (intReward.Value == 2)
                    {
                        backgroundId = "silver_booster";
                    }
                    else if (intReward.Value == 3)
                    {
                        backgroundId = "gold_booster";
                    }
                    if (backgroundId != null)
                    {
                        this.BigIconContainer.spriteName = backgroundId;
                        // Called directly here instead of waiting for the engine's next per-frame
                        // call.
                        this.BigIconContainer.Update();
                        this.BigIconContainer.gameObject.SetActive(true);
                    }
                }
            }

            if (this.UnknownCardIcon != null)
            {
                if (this.Reward.Type == RewardType.RandomCardLevel)
                {
                    this.UnknownCardIcon.gameObject.SetActive(true);
                    // Overrides any tooltip set by the card branch above. These blocks run in
                    // order, so the last matching one wins.
                    this.ToolTip.Text = Loca.Get("random_card");
                }
                else
                {
                    this.UnknownCardIcon.gameObject.SetActive(false);
                }
            }

            if (this.PremiumLabel != null)
            {
                if (this.Reward.Type == RewardType.Premium)
                {
                    this.PremiumLabel.gameObject.SetActive(true);
                    this.PremiumLabel.text = ((IntReward)this.Reward).Value.FormatNumber();
                    // The tooltip is the formatted amount followed by the localized premium
                    // currency name.
                    this.ToolTip.Text = this.PremiumLabel.text + " " + Loca.Get("currency_premium");
                }
                else
                {
                    this.PremiumLabel.gameObject.SetActive(false);
                }
            }

            if (this.PremiumIcon != null)
            {
                if (this.Reward.Type == RewardType.Premium)
                {
                    this.PremiumIcon.gameObject.SetActive(true);
                }
                else
                {
                    this.PremiumIcon.gameObject.SetActive(false);
                }
            }

            if (this.XpIcon != null)
            {
                if (this.Reward.Type == RewardType.Xp)
                {
                    this.XpIcon.gameObject.SetActive(true);
                }
                else
                {
                    this.XpIcon.gameObject.SetActive(false);
                }
            }

            if (this.XpLabel != null)
            {
                if (this.Reward.Type == RewardType.Xp)
                {
                    this.XpLabel.gameObject.SetActive(true);
                    // The formatted value is shown in the label, and the same string is passed to
                    // the localized xp_display entry as its "xp" argument.
                    this.XpLabel.text = ((IntReward)this.Reward).Value.FormatNumber();
                    this.ToolTip.Text = Loca.Get("xp_display", "xp", this.XpLabel.text);
                }
                else
                {
                    this.XpLabel.gameObject.SetActive(false);
                }
            }

            if (this.MoneyIcon != null)
            {
                if (this.Reward.Type == RewardType.Money)
                {
                    this.MoneyIcon.gameObject.SetActive(true);
                }
                else
                {
                    this.MoneyIcon.gameObject.SetActive(false);
                }
            }

            if (this.MoneyLabel != null)
            {
                if (this.Reward.Type == RewardType.Money)
                {
                    this.MoneyLabel.gameObject.SetActive(true);
                    this.MoneyLabel.text = ((IntReward)this.Reward).Value.FormatNumber();
                    // The tooltip is the formatted amount followed by the localized default
                    // currency name.
                    this.ToolTip.Text = this.MoneyLabel.text + " " + Loca.Get("currency_default");
                }
                else
                {
                    this.MoneyLabel.gameObject.SetActive(false);
                }
            }

            if (this.GiftIcon != null)
            {
                if (this.Reward.Type == RewardType.GiftCard)
                {
                    this.GiftIcon.gameObject.SetActive(true);
                }
                else
                {
                    this.GiftIcon.gameObject.SetActive(false);
                }
            }
        }

        #endregion Private Methods

        #region Private Fields

        /// <summary>
        /// Resolved in registerServices and null until then.
        /// </summary>
        private ICardManager _cardManager;

        /// <summary>
        /// Backing field for Reward. It is written only through the property, so a Refresh always
        /// follows each change.
        /// </summary>
        private VOReward _reward;
        
        /// <summary>
        /// The card
        /// </summary>
        public CardViewModel Card;
        
        /// <summary>
        /// The big icon container background for bronze/silver/gold
        /// </summary>
        public UISprite BigIconContainer;
        
        /// <summary>
        /// The money icon
        /// </summary>
        public UISprite MoneyIcon;

        /// <summary>
        /// The gift icon
        /// </summary>
        public UISprite GiftIcon;
        
        /// <summary>
        /// The xp icon
        /// </summary>
        public UISprite XpIcon;
        
        /// <summary>
        /// The premium icon
        /// </summary>
        public UISprite PremiumIcon;

        /// <summary>
        /// The money label
        /// </summary>
        public UILabel MoneyLabel;
        /// <summary>
        /// The xp label
        /// </summary>
        public UILabel XpLabel;

        /// <summary>
        /// The unknown card icon
        /// </summary>
        public UISprite UnknownCardIcon;

        /// <summary>
        /// The premium label
        /// </summary>
        public UILabel PremiumLabel;

        /// <summary>
        /// The background
        /// </summary>
        public UISprite DarkBackground;

        /// <summary>
        /// The white background
        /// </summary>
        public UISprite WhiteBackground;

        /// <summary>
        /// The tool tip
        /// </summary>
        public ToolTip ToolTip;

        /// <summary>
        /// The spawn tween scale
        /// </summary>
        public TweenScale SpawnTweenScale;

        /// <summary>
        /// The spawn tween alpha
        /// </summary>
        public TweenAlpha SpawnTweenAlpha;

        /// <summary>
        /// The spawn effect
        /// </summary>
        public ParticleSystem SpawnEffect;

        #endregion Private Fields
    }
}
