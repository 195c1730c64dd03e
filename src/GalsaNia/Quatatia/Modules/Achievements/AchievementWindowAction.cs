/*
 * Window action that optionally names an achievement for the window to scroll to.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Achievements
{
    public class AchievementWindowAction : BaseWindowAction
    {
        public IUserAchievement Achievement { get; set; }
    }
}
