/*
 * Binds a popup button's label and click action to a UIButton. Register writes the label and hooks
 * up the click. When the button has a UIPlayAnimation, the action waits for that animation to
 * finish; otherwise it runs on UIEventListener's onClick. Either way the handler gets Notification
 * and Notification.Close is called after it, so Notification must be set before the first click.
 * PriceNotificationButton shows a price and a currency icon in place of the label, and passes the
 * price to its handler.
 */
using System.Linq;
using GalsaNia.Quatatia.Payment;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public class NotificationButton
    {
        public INotification Notification;
        private NotificationDelegate _onClick;

        protected UIButton _button;
        private string _label;

        public NotificationButton(string label, NotificationDelegate handler = null)
        {
            _onClick = handler;
            _label = label;
        }

        public void OnUIButtonClicked(GameObject go) { OnClickHandler(); Notification.Close(); }
        protected virtual void OnClickHandler()
        {
            if (_onClick != null)
                _onClick(Notification);
        }

        public virtual void Register(UIButton button) {
			_button = button;
            if (_button.GetComponent<UIPlayAnimation> () != null) {
                _button.GetComponent<UIPlayAnimation>().onFinished.Add (new EventDelegate (OnAnimationDone));
            } else {
			    UIEventListener.Get(_button.gameObject).onClick += OnUIButtonClicked;
            }

            var label = _button.gameObject.GetComponentInChildren<UILabel>();
            label.text = _label;

            Reposition();
		}

		/// <summary>
		/// Flags every layout group under the button now, and again after the frame ends. The
		/// second pass runs only when the button is active in the hierarchy, because a coroutine
		/// cannot start on an inactive object.
		/// </summary>
		public void Reposition() {
			RepositionGroups ();
            if (_button.gameObject.activeInHierarchy) _button.StartCoroutine(WaitAndReposition());
		}

        private void OnAnimationDone() {
            OnClickHandler();
            Notification.Close();
        }

        private System.Collections.IEnumerator WaitAndReposition() {
            yield return new WaitForEndOfFrame();
            RepositionGroups ();
        }

        private void RepositionGroups() {

            if (!_button) return;
            GalsaNia.Scripts.Layout.LayoutGroup[] layoutgroups = (_button.gameObject.GetComponentsInChildren<GalsaNia.Scripts.Layout.LayoutGroup>());
            if (layoutgroups != null && layoutgroups.Count() > 0) {
                foreach (GalsaNia.Scripts.Layout.LayoutGroup g in layoutgroups) {
                    g.repositionNow = true;
                }
            }
        }

		/// <summary>
		/// Only the onClick listener is detached; the finish delegate that Register added to
		/// UIPlayAnimation stays in place.
		/// </summary>
		public void Deregister() {
			if (_button && _button.gameObject != null) {
				UIEventListener.Get(_button.gameObject).onClick -= OnUIButtonClicked;
			}
		}

        public void Show()
        {
            // Show and Hide do nothing until Register has set the button.
            if ( _button != null )
                _button.gameObject.SetActive( true );
        }
        public void Hide()
        {
            if ( _button != null )
                _button.gameObject.SetActive( false );
        }

        public delegate void NotificationDelegate(INotification notification);
    }

    public class PriceNotificationButton : NotificationButton
    {
        IPrice _price;

        /// <summary>
        /// Separate from the base handler, which stays null because the base constructor gets none,
        /// so only this handler runs.
        /// </summary>
        PriceNotificationDelegate _onClick;

        public PriceNotificationButton(IPrice price, PriceNotificationDelegate handler = null)
            : base(string.Empty)
        {
            _price = price;
            _onClick = handler;
        }

        public override void Register( UIButton button )
        {
            // The base writes an empty label text, which is overwritten with the price just below.
            base.Register( button );

            var label = button.gameObject.GetComponentInChildren<UILabel>();
            if (label != null)
                label.text = _price.Price+"";

            // Includes inactive sprites, because the matching currency icon is switched on below.
            var sprites = button.gameObject.GetComponentsInChildren<UISprite>(true);
            if ( sprites.Count() == 0 )
                return;

            string currency = string.Empty;
            // Default maps to icon_money and Premium to icon_diamond. Any other currency keeps the
            // empty name, which matches only a sprite with an empty name; the other sprites are
            // left as they are.
            switch( _price.Currency )
            {
                case Currency.Default:
                    currency = "icon_money";
                    break;
                case Currency.Premium:
                    currency = "icon_diamond";
                    break;
                default:
                    break;
            }

            UISprite sprite = sprites.ToList().FirstOrDefault( x => x.spriteName == currency );
            if ( sprite != null )
                sprite.gameObject.SetActive( true );
        }

        protected override void OnClickHandler() {
            if( _onClick != null ) 
                _onClick( Notification, _price );
        }

        public delegate void PriceNotificationDelegate(INotification notification, IPrice price);
    }
}
