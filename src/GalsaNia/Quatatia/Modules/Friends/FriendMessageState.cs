namespace GalsaNia.Quatatia.Modules.Friends
{
    /// <summary>
    /// State of a friend message; New marks an unread one.
    /// </summary>
    public enum FriendMessageState
    {
        New
    }
}
