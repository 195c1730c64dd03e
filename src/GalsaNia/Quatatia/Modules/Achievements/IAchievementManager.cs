/*
 * Gives the user's achievements, each with its template and task progress.
 */
namespace GalsaNia.Quatatia.Modules.Achievements
{
    using System.Collections.Generic;

    public interface IAchievementManager
    {
        IEnumerable<IUserAchievement> GetUserAchievements();
    }
}
