/*
 * Computes a progress value and returns it as a float.
 */
namespace GalsaNia.Quatatia.Modules.Tasks
{
    public interface ITaskProgress
    {
        float CalcProgress();
    }
}
