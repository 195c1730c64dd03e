namespace GalsaNia.Quatatia.Modules.Friends
{
    /// <summary>
    /// A running visit of a friend's park, as the friends UI sees it.
    /// </summary>
    public interface IFriendsUiSubject
    {
        IFriend Friend { get; }

        int TotalJobs { get; }

        int JobsDone { get; }

        void GoBack();

        void FocusPin();
    }
}
