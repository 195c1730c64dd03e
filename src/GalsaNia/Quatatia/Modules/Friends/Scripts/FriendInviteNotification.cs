/*
 * Shows an invite popup whose title comes from the data. Clicking invite hands this notification
 * to the friends manager and then closes it.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendInviteNotification : AbstractNotification<StandardNotificationData>
    {
        public UILabel Title;
        public UILabel InputLabel;
        protected override void ProcessData(StandardNotificationData data)
        {
            Title.text = data.Title;
        }

        public void OnInviteClicked()
        {
            // The manager is taken from the static ServiceLocator.Instance and receives this
            // notification before Close runs.
            ServiceLocator.Instance.GetService<IFriendsManager>().OnInviteClosed(this);
            Close();
        }
    }
}
