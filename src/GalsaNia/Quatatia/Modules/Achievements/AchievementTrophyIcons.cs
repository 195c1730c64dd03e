/*
 * Builds a trophy sprite name from quality's numeric value, e.g. 2 gives "trophy_quality_2".
 */
namespace GalsaNia.Quatatia.Modules.Achievements
{
    public static class AchievementTrophyIcons
    {
        public static string Get(AchievementQuality quality)
        {
            return "trophy_quality_" + (int) quality;
        }
    }
}
