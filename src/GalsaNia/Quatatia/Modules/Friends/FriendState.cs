namespace GalsaNia.Quatatia.Modules.Friends
{
    /// <summary>
    /// State of a friendship: a new request, an invite, an accepted friend or a deleted one.
    /// </summary>
    public enum FriendState
    {
        New,
        Invite,
        Accepted,
        Deleted
    }
}
