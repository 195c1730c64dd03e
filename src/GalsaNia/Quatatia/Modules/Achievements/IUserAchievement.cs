namespace GalsaNia.Quatatia.Modules.Achievements
{
    using System;
    using GalsaNia.Quatatia.Modules.Tasks;

    /// <summary>
    /// The user's progress on one achievement; Finished is null until it is done.
    /// </summary>
    public interface IUserAchievement
    {
        int Id { get; }

        DateTime? Finished { get; set; }

        IAchievement Template { get; }

        ITask Task { get; }

        bool IsFinished();
    }
}
