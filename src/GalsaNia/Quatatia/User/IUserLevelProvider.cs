/*
 * Gives the user's current level and xp, and takes granted xp through GrantedXp.
 */
namespace GalsaNia.Quatatia.User
{
    public interface IUserLevelProvider
    {
        ILevel Level { get; }

        void GrantedXp(ReceivedXp xp);
    }
}
