/*
 * Shows an advisor speech bubble that grows and shrinks through a width tween and a height tween
 * on a child object. Awake takes the sprite's laid-out size as the tweens' end size. Unless
 * EnableOnStart is set, Awake also rewinds the tweens so the bubble starts small with only the
 * dots showing. A click toggles both tweens, hides all contents and blocks further clicks until
 * OnTweenFinished runs. OnTweenFinished shows the dots when the bubble ended narrow, and the title
 * and content when it ended wide. The texts come from localization keys in Awake or from the text
 * properties.
 */
using UnityEngine;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Services;
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Quatatia.Modules.Notifications {
    public class AdvisorBubble : MonoBehaviour {

        public UISprite BubbleSprite;
        public UISprite Dots;
        public UILabel Title;
        public UILabel Content;
        
        [SerializeField]
        public string _TitleKey;
        private string _TitleText;
        
        [SerializeField]
        public string _ContentKey;
        private string _ContentText;
        
        public bool EnableOnStart;

        [SerializeField]
        private bool _active = true;

        private bool _isPlaying = false;
        /// <summary>
        /// Full bubble width, copied from the sprite in Awake; OnTweenFinished compares the current
        /// width against half of it.
        /// </summary>
        private int targetWidth = 1000;


        public string TitleText
        {
            get
            {
                return _TitleText;
            }
            set
            {
                _TitleText = value;
                // Pushes the new text to the labels at once; a null or empty value leaves the
                // label's old text in place.
                UpdateTexts();
            }
        }

        public string ContentText
        {
            get
            {
                return _ContentText;
            }
            set
            {
                _ContentText = value;
                UpdateTexts();
            }
        }

        public bool IsActive {
            get {
                return _active;
            }
            set {
                // Setting the current value again does nothing, so Activate never rewinds a bubble
                // that is already shown.
                if (value == _active)
                    return;
                if (value)
                    Activate();
                if (!value)
                    Deactivate ();
                _active = value;
            }
        }

        public void Awake() {
            if (BubbleSprite != null) {
                // Clearing the right and top anchors leaves the sprite's width and height free for
                // the tweens to change.
                BubbleSprite.rightAnchor.target = null;
                BubbleSprite.topAnchor.target = null;
                TweenWidth tw = GetComponentInChildren<TweenWidth> ();
                tw.to = BubbleSprite.width;
                targetWidth = BubbleSprite.width;
                TweenHeight th = GetComponentInChildren<TweenHeight>();
                th.to = BubbleSprite.height;

                if (_active) {
                    BubbleSprite.gameObject.SetActive (true);
                } else {
                    BubbleSprite.gameObject.SetActive(false);
                }
            } else {
                // Without a sprite the bubble is forced inactive, so OnClick ignores every click.
                _active = false;
            }

            DisableContents();

            if (!EnableOnStart && _active) {
                ResetTweens();
                if (Dots != null)
                    Dots.gameObject.SetActive(true);
            }
            // Empty keys and the placeholder keys CONTENT_KEY and TITLE_KEY are skipped, and so is
            // a text that was already set before Awake.
            if (_ContentKey != "CONTENT_KEY" && !string.IsNullOrEmpty(_ContentKey) && string.IsNullOrEmpty(ContentText))
                ContentText = Loca.Get(_ContentKey);
            if (!string.IsNullOrEmpty(_TitleKey) && _TitleKey != "TITLE_KEY" && string.IsNullOrEmpty(TitleText))
                TitleText = Loca.Get(_TitleKey);
        }

        /// <summary>
        /// Rewinds both tweens to their start size and stops them, then fits the sprite's collider
        /// to that size; a missing tween only logs an error.
        /// </summary>
        private void ResetTweens() {
            TweenHeight th = GetComponentInChildren<TweenHeight>();
            TweenWidth tw = GetComponentInChildren<TweenWidth>();
            if (th != null) {
                th.ResetToBeginning();
                th.enabled = false;
            } else {
                Logger.Log ("[Advisor] Please add height and width tweens to the advisor text bubble!", LogLevel.Error);
            }
            if (tw != null) {
                tw.ResetToBeginning();
                tw.enabled = false;
            } else {
                Logger.Log ("[Advisor] Please add height and width tweens to the advisor text bubble!", LogLevel.Error);
            }
            NGUITools.AddWidgetCollider(BubbleSprite.gameObject);
        }

        private void UpdateTexts() {
            if (TitleText != null && TitleText != string.Empty && Title != null)
                Title.text = TitleText;
            if (ContentText != null && ContentText != string.Empty && Content != null)
                Content.text = ContentText;
        }

        private void Deactivate() {
            if (BubbleSprite != null) {
                BubbleSprite.gameObject.SetActive(false);
            }
            DisableContents();
        }

        private void Activate() {
            if (BubbleSprite != null) {
                BubbleSprite.gameObject.SetActive(true);
            }
            ResetTweens();
            // A tween stopped by Deactivate never finishes, so its finish step runs here: it shows
            // the dots or the texts for the size the reset left and accepts clicks again.
            OnTweenFinished();
        }

        public void OnClick() {
            // _isPlaying is set below and cleared only by OnTweenFinished, so clicks that come
            // while a tween is running are dropped.
            if (_isPlaying || !_active) {
                return;
            }

            TweenHeight th = GetComponentInChildren<TweenHeight> ();
            TweenWidth tw = GetComponentInChildren<TweenWidth> ();
            if (tw != null)
                tw.Toggle ();
            if (th != null)
                th.Toggle ();

            DisableContents ();
            _isPlaying = true;

        }

        private void DisableContents() {
            if (Dots != null)
                Dots.gameObject.SetActive (false);
            if (Title != null)
                Title.gameObject.SetActive (false);
            if (Content != null)
                Content.gameObject.SetActive (false);
        }

        public void OnTweenFinished() {
            // The integer half of the full width decides what is shown: with targetWidth 1000, a
            // width of 499 shows the dots and a width of 500 shows the title and content.
            if (BubbleSprite.width < targetWidth / 2) {
                if (Dots != null)
                    Dots.gameObject.SetActive (true);
            } else {
                if (Title != null)
                    Title.gameObject.SetActive (true);
                if (Content != null)
                    Content.gameObject.SetActive (true);
            }
            // The collider is refit to the size the tween left, so the click area matches the
            // bubble.
            NGUITools.AddWidgetCollider(BubbleSprite.gameObject);
            _isPlaying = false;
        }
    }

    /// <summary>
    /// Lets a child of a scroll view both scroll and open the bubble. Press and drag are passed to
    /// the scroll view. A release with no drag since the last release counts as a click on
    /// AdvisorBubblePar.
    /// </summary>
    public class AdvisorBubleDragItem : MonoBehaviour {
        public UIScrollView ScrollView;
        public AdvisorBubble AdvisorBubblePar;

        private bool _dragging = false;
	
        void OnPress (bool pressed) {
            ScrollView.Press (pressed);
        }

        void OnDrag (Vector2 delta) {
            _dragging = true;
            if (ScrollView && NGUITools.GetActive(this))
                ScrollView.Drag();
        }

        public void OnRelease() {
            if (!_dragging) {
                AdvisorBubblePar.OnClick ();
            }
            _dragging = false;
        }
    }
}
