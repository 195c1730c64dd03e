namespace GalsaNia.Quatatia.Modules.Achievements
{
    /// <summary>
    /// Template of an achievement; Task is the task type the achievement counts.
    /// </summary>
    public interface IAchievement
    {
        int Id { get; }

        string Name { get; }

        AchievementQuality Quality { get; }

        string Task { get; }

        string TaskName { get; }
    }
}
