namespace GalsaNia.Core.Application
{
    public interface IUpdatable
    {
        void SetUpdater(IUpdater updater);

        /// <summary>
        /// Returns false to be removed from the updater.
        /// </summary>
        bool TimedUpdate(float dtime);
    }
}
