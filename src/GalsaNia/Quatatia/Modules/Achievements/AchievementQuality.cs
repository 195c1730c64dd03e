namespace GalsaNia.Quatatia.Modules.Achievements
{
    /// <summary>
    /// Quality level of an achievement as the server's number; higher is better. The number also
    /// names the trophy sprite and the quality text (trophy_quality_N, achievement_quality_N).
    /// </summary>
    public enum AchievementQuality
    {
    }
}
