/*
 * Zero-length job that runs its callback once when AgentModule starts it and reports done straight
 * away, so it is removed at the start of the next Advance. It plays no animation and only exposes
 * the given direction.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using System;

namespace GalsaNia.Quatatia.Modules.Agents
{
    class CallbackAnimationJob : IBehaviourJob
    {
        private Action _callback;
        private Cell _direction;

        public CallbackAnimationJob(Cell direction, Action callback)
        {
            _callback = callback;
            _direction = direction;
        }

        public void Start(GameEntity entity, IAnimator animator)
        {
            _callback();
        }

        public bool IsDone(GameEntity entity, IAnimator animator)
        {
            // Always true, so the job finishes on its first check.
            return true;
        }

        public void Update(GameEntity entity, IAnimator animator, float dtime)
        {

        }

        public Cell GetJobDirection()
        {
            return _direction;
        }
    }
}
