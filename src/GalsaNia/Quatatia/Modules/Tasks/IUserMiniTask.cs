/*
 * A user's instance of a mini task: its template, the live ITask, a server count and an evaluating
 * flag.
 */
namespace GalsaNia.Quatatia.Modules.Tasks
{
    public interface IUserMiniTask
    {
        int Id { get; set; }
        IMiniTask TaskTemplate { get; set; }
        ITask Task { get; set; }
        float ServerCount { get; set; }
        bool Evaluating { get; set; }
    }
}
