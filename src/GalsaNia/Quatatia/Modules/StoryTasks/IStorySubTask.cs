/*
 * Story sub-task that refers to its parent both as an IStoryTask object and as StoryTaskId.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks
{
    public interface IStorySubTask
    {
        IStoryTask StoryTask { get; set; }
        int Id { get; set; }
        string Name { get; set; }
        bool ProgressDependent { get; set; }
        int StoryTaskId { get; set; }
        string Task { get; set; }
    }
}
