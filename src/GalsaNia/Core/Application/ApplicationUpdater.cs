using System.Collections.Generic;

namespace GalsaNia.Core.Application
{
    /// <summary>
    /// Calls TimedUpdate on every added updatable each frame, in the order they were added; an
    /// updatable that returns false is dropped.
    /// </summary>
    public class ApplicationUpdater : IUpdater
    {
        private readonly List<IUpdatable> _updatables = new List<IUpdatable>();

        public void AddUpdatable(IUpdatable updatable)
        {
            _updatables.Add(updatable);
        }

        public void Update(float dtime)
        {
            // A copy, because updatables may add others while they run.
            foreach (var updatable in _updatables.ToArray())
            {
                if (!updatable.TimedUpdate(dtime))
                {
                    _updatables.Remove(updatable);
                }
            }
        }
    }
}
