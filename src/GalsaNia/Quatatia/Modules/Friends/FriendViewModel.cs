/*
 * Shows one friend entry whose widgets depend on the friend's state. Assigning Friend calls
 * Refresh, which either shows the empty placeholder when there is no friend, or toggles the
 * invited, accepted and deleted widgets and fills the name, avatar, date, level, star icon and
 * star tooltip for that state. Every widget is optional, and the card manager from
 * registerServices supplies the avatar card.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendViewModel : ViewModelBehavior
    {
        public UILabel Name;
        public UILabel Level;
        public UISprite Star;
        public AvatarViewModel Avatar;
        public UILabel InvitedDate;
        public UIWidget Empty;
        public UIWidget Invited;
        public UIWidget Accepted;
        public UIWidget Deleted;
        public UIToggle Toggle;
        public UIButton RemoveButton;
        public ToolTip StarToolTip;
        private IFriend _friend;
        /// <summary>
        /// Set in registerServices and needed by Refresh when an Avatar widget is assigned.
        /// </summary>
        private ICardManager _cards;

        /// <summary>
        /// Setting the friend redraws immediately; null switches the entry to its empty look.
        /// </summary>
        public IFriend Friend
        {
            get { return _friend; }
            set
            {
                _friend = value;
                Refresh();
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _cards = _serviceLocator.GetService<ICardManager>();
        }

        protected virtual void Refresh()
        {
            // Without a friend only the Empty widget is shown, and the state widgets, name and
            // remove button are hidden.
            if (Friend == null)
            {
                if (Empty != null)
                {
                    Empty.gameObject.SetActive(true);
                }
                if (Accepted != null)
                {
                    Accepted.gameObject.SetActive(false);
                }
                if (Invited != null)
                {
                    Invited.gameObject.SetActive(false);
                }
                if (Deleted != null)
                {
                    Deleted.gameObject.SetActive(false);
                }
                if (Name != null)
                {
                    Name.gameObject.SetActive(false);
                }
                if (RemoveButton != null)
                {
                    RemoveButton.gameObject.SetActive(false);
                }
                return;
            }
            if (Empty != null)
            {
                Empty.gameObject.SetActive(false);
            }
            if (RemoveButton != null)
            {
                // Only pending invites and accepted friends can be removed.
                RemoveButton.gameObject.SetActive(Friend.State == FriendState.Invite ||
                                                  Friend.State == FriendState.Accepted);
            }
            if (Invited != null)
            {
                Invited.gameObject.SetActive(Friend.State == FriendState.Invite);
            }
            if (Accepted != null)
            {
                Accepted.gameObject.SetActive(Friend.State == FriendState.Accepted);
            }
            if (Deleted != null)
            {
                Deleted.gameObject.SetActive(Friend.State == FriendState.Deleted);
            }
            if (Name != null)
            {
                Name.text = Friend.Name;
                Name.gameObject.SetActive(true);
            }

            if(Avatar != null)
            {
                // The avatar is resolved as a card by the friend's AvatarId.
                Avatar.Card = _cards.GetCard(Friend.AvatarId);
            }
            
            // Only invites show their creation date. Level, star sprite and star tooltip are
            // written only for accepted friends.
            if (Friend.State == FriendState.Invite)
            {
                if (InvitedDate != null)
                {
                    InvitedDate.text = DateUtils.DateString(Friend.Created);
                }
            }
            else if (Friend.State == FriendState.Accepted)
            {
                if (Name != null)
                {
                    Name.text = Friend.Name;
                }
                if (Level != null)
                {
                    Level.text = Friend.Level+"";
                }
                if (Star != null)
                {
                    // The sprite name comes from VOFriend.StarIcon, which combines open jobs with
                    // whether the star was collected.
                    Star.spriteName = Friend.StarIcon;
                }
                if (StarToolTip != null)
                {
                    // The tooltip depends only on JobsOpen, e.g. 2 open jobs gives the "available"
                    // text and 0 gives the "unavailable" one.
                    if (Friend.JobsOpen > 0)
                    {
                        StarToolTip.Text = Loca.Get("tt_friends_star_available");
                    }
                    else
                    {
                        StarToolTip.Text = Loca.Get("tt_friends_star_unavailable");
                    }
                }
            }
            else if (Friend.State == FriendState.Deleted)
            {
            }
        }
    }
}
