/*
 * Marks a clickable object for the tutorial: a click publishes a TutorialButtonClickedMessage
 * carrying this button, and Animate plays or resets a shared clip. The clip is loaded once from
 * Resources into a static field for all buttons, and each button adds it to its own Animation
 * component in Awake.
 */
using System.Collections;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using UnityEngine;


namespace GalsaNia.Quatatia.Modules.Tutorial.Scripts
{
    public class TutorialButton : MonoBehaviour
    {
        public string Id;
        public PropertyReference SubId;
        public bool WillHideGameObject;
        public bool Animate
        {
            get { return _animate; }
            set { _animate = value; UpdateAnimation(); }
        }
        IMessageBus _bus;

        static AnimationClip _animationClip;
        Animation _animation;
        bool _animate;
        /// <summary>
        /// Cleared after one failed load so later buttons stop retrying Resources.Load.
        /// </summary>
        private static bool _searchForAnimation = true;

        void UpdateAnimation()
        {
            if (_animationClip == null || _animation == null)
                return;

            if (Animate)
            {
                // Avoids queuing the clip again while it already plays.
                if (_animation.IsPlaying(_animationClip.name))
                    return;

                _animation.enabled = true;
                _animation.PlayQueued(_animationClip.name);
            }
            else
            {
                // Sampling frame 0 resets the animated properties before stopping, so the object
                // doesn't freeze mid-animation.
                this.gameObject.SampleAnimation(_animationClip, 0.0f);
                _animation.Stop(_animationClip.name);
            }
        }

        void Awake()
        {
            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
            AddAnimation();
            // Applies any Animate value set before Awake, when the setter returned early for lack
            // of an Animation.
            UpdateAnimation();
        }

        void AddAnimation()
        {
            if (TutorialButton._animationClip == null)
            {
                if (!_searchForAnimation)
                    return;

                TutorialButton._animationClip = Resources.Load<AnimationClip>("Animations/TutorialButtonAnim");

                if (TutorialButton._animationClip == null)
                {
                    _searchForAnimation = false;
                    return;
                }
            }

            _animation = this.gameObject.GetComponent<Animation>();
            if (_animation == null)
            {
                this.gameObject.AddComponent(typeof(Animation));
                _animation = this.gameObject.GetComponent<Animation>();
            }

            _animation.AddClip(TutorialButton._animationClip, TutorialButton._animationClip.name);
        }

        void Clicked()
        {
            Logger.Log("TutorialButton '" + Id + "':'" + (SubId != null ? (string) SubId.Get() : string.Empty) + "' clicked");
            // Coroutines stop when their GameObject is deactivated, so a button that hides itself
            // publishes at once; others wait for the end of the frame.
            if (!WillHideGameObject)
                StartCoroutine(PublishDelayed());
            else
                Publish();
        }

        void OnClick()
        {
            Clicked();
        }

        IEnumerator PublishDelayed()
        {
            yield return new WaitForEndOfFrame();

            Publish();
        }

        void Publish()
        {
            _bus.Publish(new TutorialButtonClickedMessage(this, this));
        }
    }
}
