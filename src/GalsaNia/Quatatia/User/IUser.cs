/*
 * The player's account: its id, its UserRole and a username that can be set.
 */
namespace GalsaNia.Quatatia.User
{
    public interface IUser
    {
        int Id { get; }

        UserRole Role { get; }

        string Username { get; set; }
    }
}
