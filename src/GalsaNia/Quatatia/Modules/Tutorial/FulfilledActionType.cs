/*
 * Kinds of action run when a tutorial is fulfilled; GenerateTasks is the only one.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public enum FulfilledActionType
    {
        GenerateTasks
    }
}
