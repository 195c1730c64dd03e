/*
 * Drives IUpdatable objects each frame; ApplicationUpdater drops those returning false.
 */
namespace GalsaNia.Core.Application
{
    public interface IUpdater
    {
        void AddUpdatable(IUpdatable updatable);

        void Update(float dtime);
    }
}
