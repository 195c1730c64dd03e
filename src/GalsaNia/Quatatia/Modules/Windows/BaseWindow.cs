/*
 * Base for windows that can animate open and closed. Closing plays the attached UIPlayAnimation in
 * reverse and publishes the Close navigation only when OnAnimFinished reports the end of that
 * reverse run; without an animation, the window closes at once. The generic subclass holds a typed
 * window action.
 */
using GalsaNia.Core.Service;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Windows
{
    public class BaseWindow : ViewModelBehavior
    {
        /// <summary>
        /// Tells a finished closing animation apart from a finished fade-in, so only the former
        /// closes the window.
        /// </summary>
        private bool _closing;

        public bool ShowFadeIn { get; set; }

        public virtual void OnCloseClicked()
        {
            UIPlayAnimation anim = GetComponent<UIPlayAnimation>();
            if (anim != null)
            {
                _closing = true;
                anim.Play(false);
            }
            else
            {
                _bus.Publish(new Navigate(this, GetType(), NavigateAction.Close, WindowMode.FullyModal));
            }
        }

        protected override void LateInit()
        {
            base.LateInit();

            if (ShowFadeIn)
            {
                FadeIn();
            }
            else if (transform.position.y != 0)
            {
                // Without a fade-in, puts a window left at a nonzero height back at the origin.
                transform.position = new Vector3(0,0,0);
            }
        }

        protected override void DeInit()
        {
            base.DeInit();
        }

        private void FadeIn()
        {
            UIPlayAnimation anim = GetComponent<UIPlayAnimation>();
            if (anim != null)
            {
                _closing = false;
                anim.Play(true);
            }
        }

        public void OnAnimFinished()
        {
            if (_closing)
            {
                _bus.Publish(new Navigate(this, GetType(), NavigateAction.Close, WindowMode.FullyModal));
            }
        }
    }

    public class BaseWindow<WindowActionType> : BaseWindow, IWindowActionProvider<BaseWindowAction>
        where WindowActionType : BaseWindowAction
    {
        protected WindowActionType _windowAction;

        public void SetWindowAction(WindowActionType action)
        {
            _windowAction = action;
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException if an action of another type is passed.
        /// </summary>
        public void SetWindowAction(BaseWindowAction action)
        {
            _windowAction = (WindowActionType) action;
        }
    }

    public abstract class BaseWindowAction
    {

    }
}
