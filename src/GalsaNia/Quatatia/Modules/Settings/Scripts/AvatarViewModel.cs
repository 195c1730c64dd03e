namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    using GalsaNia.Quatatia.Modules.Cards;
    using GalsaNia.Quatatia.Modules.ToolTips;
    using GalsaNia.Quatatia.Services;

    using UnityEngine;

    /// <summary>
    /// Represents the UI for <see cref="VOCard"/>.
    /// </summary>
    public class AvatarViewModel : ViewModelBehavior
    {
        /// <summary>
        /// The id of the chosen avatar; this view shows its selected marker only when its card has
        /// the same id.
        /// </summary>
        private int _currentId;
        
        private ICard _card;

        /// <summary>
        /// Sets the current avatar id to match the selected marker based into.
        /// </summary>
        public int CurrentAvatarId
        {
            get
            {
                return this._currentId;
            }

            // Setting the id updates the marker right away, and again in Refresh whenever the card
            // changes.
            set
            {
                this._currentId = value;

                if (this._card != null && this.SelectedState != null)
                {
                    // The marker is shown or hidden through alpha, never through SetActive.
                    this.SelectedState.alpha = this._currentId == this._card.Id ? 1 : 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets the card.
        /// </summary>
        /// <value>The card.</value>
        public virtual ICard Card
        {
            get
            {
                return this._card;
            }

            set
            {
                this._card = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Refreshes this instance to show current card.
        /// </summary>
        protected virtual void Refresh()
        {
            // handle 'empty'state
            if (this._card == null)
            {
                if (this.StateActive != null)
                {
                    this.StateActive.SetActive(false);
                }

                if (this.StateEmpty != null)
                {
                    this.StateEmpty.SetActive(true);
                }

                return;
            }

            if (this.StateEmpty != null)
            {
                this.StateEmpty.SetActive(false);
            }

            if (this.StateActive != null)
            {
                this.StateActive.SetActive(true);
            }

            if (this.CardImage != null)
            {
                this.CardImage.Card = this._card;
            }
            
            if (this.SelectedState != null)
            {
                this.SelectedState.alpha = this._currentId == this._card.Id ? 1 : 0;
            }

            if (this.ToolTip != null)
            {
                // Unlike the reward view, this appends the description even when no translation is
                // found.
                this.ToolTip.Text = this._card.Translation + ToolTip.ToolTipBodyKeyword + Loca.Get(this._card.name + "_description");
            }
        }

        /// <summary>
        /// The state when the image is shown.
        /// </summary>
        public GameObject StateActive;

        /// <summary>
        /// The empty state
        /// </summary>
        public GameObject StateEmpty;

        /// <summary>
        /// The card
        /// </summary>
        public CardImage CardImage;

        /// <summary>
        /// The selected state
        /// </summary>
        public UISprite SelectedState;

        /// <summary>
        /// The tool tip
        /// </summary>
        public ToolTip ToolTip;
    }
}
