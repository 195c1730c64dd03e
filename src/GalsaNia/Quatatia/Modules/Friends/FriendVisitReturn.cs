namespace GalsaNia.Quatatia.Modules.Friends
{
    /// <summary>
    /// Raised by a friend park visit when a job is done or the player returns.
    /// </summary>
    public delegate void FriendVisitReturn(IFriendsUiSubject subject);
}
