/*
 * Plays a looping animation facing a given cell direction for a set time and then runs a callback.
 * The callback fires from IsDone, at the moment the job is found finished.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using System;
using UnityEngine;
namespace GalsaNia.Quatatia.Modules.Agents
{
    public class CallbackTimedAnimationJob : IBehaviourJob
    {
        private string _animationName;
        private float _duration;
        private Action _callback;
        private Cell _direction;

        public CallbackTimedAnimationJob(string animationName, float duration, Cell direction, Action callback)
        {
            _animationName = animationName;
            _duration = duration;
            _callback = callback;
            _direction = direction;
        }

        public void Start(GameEntity entity, IAnimator animator)
        {
            if (animator != null)
            {
                bool flip;
                // Flip is true when the X component dominates: (1,0) and (-1,0) give true, while
                // (0,1) and (0,-1) give false. The entity is flipped only when its state differs.
                if (Mathf.Max(_direction.X, _direction.Y) == Mathf.Max(Mathf.Abs(_direction.X), Mathf.Abs(_direction.Y)))
                {
                    flip = _direction.X > _direction.Y;
                }
                else
                {
                    flip = _direction.X < _direction.Y;
                }
                if (entity.Spatial.Flipped != flip)
                {
                    entity.Spatial.Flip();
                }
                // Grid Y maps to negative world z, the same mapping MoveToJob uses.
                animator.Direction = new Vector3(_direction.X, 0, -_direction.Y);
                animator.Play(_animationName);
            }
        }

        public bool IsDone(GameEntity entity, IAnimator animator)
        {
            // With no animator the job ends on the first check and still runs the callback.
            // Duration must drop below zero, so a value of exactly 0 is not done.
            bool done = animator == null || _duration < 0;
            if (done)
            {
                // Runs on every true result; AgentModule dequeues the job after the first one, so
                // there it fires once.
                _callback();
            }
            return done;
        }

        public void Update(GameEntity entity, IAnimator animator, float dtime)
        {
            _duration -= dtime;

        }
        public Cell GetJobDirection()
        {
            return _direction; ;
        }
    }
}
