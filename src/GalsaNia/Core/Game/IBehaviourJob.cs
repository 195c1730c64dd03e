using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Core.Game
{
    /// <summary>
    /// One step of an agent's behaviour (walk somewhere, play an animation), run until done.
    /// </summary>
    public interface IBehaviourJob
    {
        void Start(GameEntity entity, IAnimator animator);
        void Update(GameEntity entity, IAnimator animator, float dtime);
        bool IsDone(GameEntity entity, IAnimator animator);
    }
}
