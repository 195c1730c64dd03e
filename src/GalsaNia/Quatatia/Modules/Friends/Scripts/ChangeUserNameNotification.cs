/*
 * Shows a notification with a text input whose buttons are enabled only for input longer than two
 * characters after trimming. ProcessData fills the labels, keeps the close callback and applies
 * that rule once, so the buttons start in the right state.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class ChangeUserNameNotification : AbstractNotification<StandardNotificationData>
     {

        public UILabel Title;
        public UILabel InputLabel;
        public UILabel Content;

        public UIInput Input;

        protected override void ProcessData(StandardNotificationData data)
        {
            Title.text = data.Title;
            Content.text = data.Content;
            _onClose = data.OnClose;

            OnInputChanged();
        }

        public void OnInputChanged()
        {
            var buttons = ButtonContainer.GetComponentsInChildren<UIButton>();
            foreach (var button in buttons)
            {
				// For example, " ab " trims to length 2 and disables every button, while "abc"
				// enables them.
				button.isEnabled = Input.value.Trim().Length > 2;
            }

        }
    }
    
}
