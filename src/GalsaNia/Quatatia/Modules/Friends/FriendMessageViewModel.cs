/*
 * Shows one friend message row: date, correspondent, subject and a status icon. Assigning
 * FriendMessage redraws the row; a null message hides it. Each label and the icon are optional,
 * but DeleteBox is written without a null check.
 */
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendMessageViewModel : ViewModelBehavior
    {
        public UILabel Date;
        public UILabel Name;
        public UILabel Subject;
        public UISprite Icon;
        public UIToggle DeleteBox;

        private IFriendMessage _friendMessage;

        /// <summary>
        /// Setting the message redraws at once, so item recycling only needs to assign it.
        /// </summary>
        public IFriendMessage FriendMessage
        {
            get { return _friendMessage; }
            set
            {
                _friendMessage = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            // A null message hides the whole row and skips every other update.
            if (FriendMessage == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            if (Date != null)
            {
                Date.text = DateUtils.MessageDateString(FriendMessage.Created);
            }
            if (Name != null)
            {
                Name.text = FriendMessage.Correspondent;
            }
            if (Subject != null)
            {
                Subject.text = FriendMessage.Title;
            }
            if (Icon != null)
            {
                // The correspondent equal to the receiver gets the received-check icon. Otherwise
                // a new message shows the plain icon and the rest show the check icon.
                if (FriendMessage.Correspondent == FriendMessage.Receiver)
                {
                    Icon.spriteName = "message_received_check";
                }
                else if (FriendMessage.Type == FriendMessageState.New)
                {
                    Icon.spriteName = "message";
                }
                else
                {
                    Icon.spriteName = "message_check";
                }
            }
            // The delete checkbox is cleared on every redraw, so a recycled row never keeps a
            // previous selection.
            DeleteBox.value = false;
        }
    }
}
