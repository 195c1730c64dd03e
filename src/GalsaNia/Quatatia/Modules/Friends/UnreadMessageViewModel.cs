/*
 * Shows or hides the unread-message icon and counter from the counted-messages message on the bus,
 * and writes the count into the label.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
    using GalsaNia.Quatatia.Modules.Friends.Messages;

    public class UnreadMessageViewModel : ViewModelBehavior
    {
        public UISprite MessageIcon;

        public UILabel CounterLabel;

        protected override void Init()
        {
            base.Init();

            this._bus.Subscribe<FriendMessagesCountedMessage>(this.OnMessagesCounted);
        }

        private void OnMessagesCounted(FriendMessagesCountedMessage m)
        {
            // Either widget may be left unassigned; each is updated only if present.
            if (this.MessageIcon != null)
            {
                // Both widgets are hidden at zero and shown for any positive count.
                this.MessageIcon.gameObject.SetActive(m.Count > 0);
            }

            if (this.CounterLabel != null)
            {
                this.CounterLabel.gameObject.SetActive(m.Count > 0);
                this.CounterLabel.text = m.Count + string.Empty;
            }
        }
    }
}
