using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Booster
{
    /// <summary>
    /// Card view used in boosters; adds parts, rarity, reveal state and the two-stage flip
    /// animation to CardViewModel.
    /// </summary>
    public class BoosterCardViewModel : CardViewModel
    {
        /// <summary>
        /// Number of parts to show on the card (might not be set when unrevealed)
        /// </summary>
        public Cards.Scripts.CardParts Parts;
        
        /// <summary>
        /// RevealedState box collider
        /// </summary>
        public UIWidget RevealedState;

        /// <summary>
        /// Unrevealed state box collider
        /// </summary>
        public UIWidget UnrevealedState;
        
        /// <summary>
        /// Tween to play when revealing
        /// </summary>
        public UITweener RevealTween;
        
        /// <summary>
        /// Effect to play when card is revealed
        /// <para>Used when revealing and redeem animation</para>
        /// </summary>
        public ParticleSystem RevealEffect;
        
        /// <summary>
        /// Slot id of this card
        /// </summary>
        public int SlotId
        {
            get;
            set;
        }

        /// <summary>
        /// Value object for the card
        /// </summary>
        private VOBoosterCard _boosterCard;
        public VOBoosterCard BoosterCard
        {
            get
            {
                return _boosterCard;
            }
            set
            {
                _boosterCard = value;
                // Keeps the base class card in sync, so base members see the same VOBoosterCard.
                base.Card = _boosterCard;
            }
        }
        
        /// <summary>
        /// Whether this card is being revealed
        /// </summary>
        public bool Revealing = false;
        
        /// <summary>
        /// Backing field for if the card is being tweened
        /// </summary>
        private bool _tweening;

        /// <summary>
        /// Ondesirable setter hiding the base class
        /// </summary>
        /// <value>The card</value>
        public override ICard Card
        {
            get
            {
                return BoosterCard;
            }
            set
            {
                BoosterCard = new VOBoosterCard(value);
            }
        }
        
        /// <summary>
        /// Refreshes the values based on the value object
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            if (Parts != null)
            {
                // Parts label is shown only for a positive count; null or 0 hides it.
                if (BoosterCard.parts.HasValue && BoosterCard.parts.Value > 0)
                {
                    Parts.Label.text = BoosterCard.parts + string.Empty;
                    Parts.gameObject.SetActive(true);
                }
                else
                {
                    Parts.gameObject.SetActive(false);
                }
            }

            if (Rarity != null)
            {
                Rarity.text = (int)BoosterCard.rarity + string.Empty;
            }

            // While a flip is tweening, the state objects are left alone so Refresh cannot cut the
            // animation short.
            if (RevealedState != null && !_tweening)
            {
                RevealedState.gameObject.SetActive(BoosterCard.Revealed);
                // Resets rotation and scale left over from a flip so a refreshed card faces
                // forward.
                RevealedState.transform.localEulerAngles = new Vector3();
                RevealedState.transform.localScale = Vector3.one;
            }

            if (UnrevealedState != null && !_tweening)
            {
                UnrevealedState.gameObject.SetActive(!BoosterCard.Revealed);
                UnrevealedState.transform.localScale = Vector3.one;
            }
        }
        
        /// <summary>
        /// Plays a rotation to simulate the card revealing
        /// </summary>
        public void PlayRevealRotation()
        {
            // Set before states change so a Refresh during the flip skips the state objects.
            _tweening = true;
            Revealing = true;

            // The flip starts from the back face; the front is enabled in FirstRotationFinished.
            UnrevealedState.gameObject.SetActive(true);
            RevealedState.gameObject.SetActive(false);

            var revealRotation = UnrevealedState.GetComponent<TweenRotation>();
            revealRotation.ResetToBeginning();
            revealRotation.PlayForward();
            if (UnrevealedState.animation != null)
            {
                UnrevealedState.animation.Play();
            }
        }

        /// <summary>
        /// Function to be called by animation clip when first rotation finished
        /// </summary>
        public void FirstRotationFinished()
        {
            RevealedState.gameObject.SetActive(true);

            var revealRotation = RevealedState.GetComponent<TweenRotation>();
            revealRotation.ResetToBeginning();
            revealRotation.PlayForward();
            if (RevealedState.animation != null)
            {
                RevealedState.animation.Play();
            }
        }

        /// <summary>
        /// Function to be called by animation clip when second rotation finished
        /// </summary>
        public void LastRotationFinished()
        {
            // Ends the flip: hides the back, clears the flags so Refresh may run again, then plays
            // the effect.
            UnrevealedState.GetComponent<TweenRotation>().ResetToBeginning();
            UnrevealedState.gameObject.SetActive(false);
            _tweening = false;
            Revealing = false;
            if(RevealEffect != null)
            {
                RevealEffect.Play();
            }
        }

        /// <summary>
        /// Stops animations and resets them
        /// </summary>
        public void StopAllAnimations()
        {
            if (UnrevealedState.animation != null)
            {
                UnrevealedState.animation.Stop();
            }
            if (RevealedState.animation != null)
            {
                RevealedState.animation.Stop();
            }

            UnrevealedState.GetComponent<TweenRotation>().ResetToBeginning();
            RevealedState.GetComponent<TweenRotation>().ResetToBeginning();
            // Tweens are disabled after the reset so they do not resume on their own.
            UnrevealedState.GetComponent<TweenRotation>().enabled = false;
            RevealedState.GetComponent<TweenRotation>().enabled = false;

            _tweening = false;
            Revealing = false;
        }

        /// <summary>
        /// Returns the duration of the revealation animation
        /// </summary>
        public float GetTweenDuration()
        {
            // Full flip time is the back and front rotations played back to back, e.g. 0.25 s +
            // 0.25 s = 0.5 s.
            return UnrevealedState.GetComponent<TweenRotation>().duration + RevealedState.GetComponent<TweenRotation>().duration;
        }

        /// <summary>
        /// Returns whether this card is revealed
        /// </summary>
        public bool IsRevealed()
        {
            return BoosterCard.Revealed;
        }
    }
}
