using System;
using GalsaNia.Core.Utils;
using UnityEngine;

namespace GalsaNia.Core
{
    /// <summary>
    /// Flip-book animation on the SpriteRenderer of its GameObject. It does not advance by itself:
    /// an owner (MasterSpriteAnimatorComponent) calls NextFrame with the number of elapsed frames.
    /// </summary>
    public class SpriteAnimator : MonoBehaviour
    {
        [Serializable]
        public class Animation
        {
            public string name;
            public Sprite[] frames;
        }

        public Animation[] animations;

        /// <summary>
        /// Played in a loop when the component starts; empty or null plays nothing.
        /// </summary>
        public string playAnimationOnStart;

        private Animation _current;
        private bool _loop;
        private int _frame;
        private SpriteRenderer _renderer;
        private bool _isVisible = true;

        /// <summary>
        /// Hidden animators are skipped by their owner and resume where they stopped.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        private void Start()
        {
            if (!string.IsNullOrEmpty(playAnimationOnStart))
            {
                Play(playAnimationOnStart, true, 0);
            }
        }

        /// <summary>
        /// Shows frame startFrame of the named animation (wrapped into its length).
        /// </summary>
        public void Play(string name, bool loop, int startFrame)
        {
            var animation = Array.Find(animations, each => each.name == name);
            if (animation == null)
            {
                Logger.Log("[Animation] Animation not found: " + name, LogLevel.Warning);
                return;
            }

            _current = animation;
            _loop = loop;
            int count = FrameCount;
            _frame = count == 0 ? 0 : ((startFrame % count) + count) % count;
            ShowFrame();
        }

        /// <summary>
        /// Advances by the given number of frames; a looping animation wraps, another stops on its
        /// last frame.
        /// </summary>
        public void NextFrame(int frames)
        {
            int count = FrameCount;
            if (count == 0)
            {
                return;
            }

            _frame += frames;
            _frame = _loop ? _frame % count : Math.Min(_frame, count - 1);
            ShowFrame();
        }

        /// <summary>
        /// Faces left for a negative direction and right for a positive one.
        /// </summary>
        public void FlipTo(int direction)
        {
            if (direction == 0)
            {
                return;
            }
            var scale = transform.localScale;
            transform.localScale = new Vector3(Math.Abs(scale.x) * Math.Sign(direction), scale.y, scale.z);
        }

        private int FrameCount
        {
            get { return _current == null ? 0 : _current.frames.Length; }
        }

        private void ShowFrame()
        {
            if (FrameCount == 0)
            {
                return;
            }
            if (_renderer == null)
            {
                _renderer = GetComponent<SpriteRenderer>();
            }
            _renderer.sprite = _current.frames[_frame];
        }
    }
}
