namespace GalsaNia.Quatatia.User
{
    /// <summary>
    /// A user level with its xp: Xp is the total, CurrentLevelXp and NextLevelXp the totals at
    /// which the current and the next level start.
    /// </summary>
    public interface ILevel
    {
        int Level { get; }

        long Xp { get; }

        long CurrentLevelXp { get; }

        long NextLevelXp { get; }
    }
}
