/*
 * Supplies a task's icon name and its card.
 */
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider
{
    public interface ITaskIconProvider
    {
        string GetIconName();
        ICard GetTaskCard();
    }
}
