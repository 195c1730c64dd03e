/*
 * Shows an ignored user's name and creation date in two optional labels.
 */
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class IgnoredUserViewModel : ViewModelBehavior 
    {
        public UILabel Name;
        public UILabel Created;
        VOFriend _user;

        public VOFriend IgnoredUser
        {
            get { return _user; }
            // Setting the user refreshes at once. Unassigned labels are skipped, but a null user
            // throws when either label is assigned.
            set { _user = value; Refresh(); }
        }

        void Refresh()
        {
            if (Name != null)
            {
                Name.text = _user.Name;
            }
            if (Created != null)
            {
                Created.text = DateUtils.DateString(_user.Created);
            }
        }

    }
}
