/*
 * Plays a looping animation for a fixed time; the job is done when its remaining duration drops
 * below zero or there is no animator.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using GalsaNia.Core.Game;
namespace GalsaNia.Quatatia.Modules.Agents
{
    public class TimedAnimationJob : IBehaviourJob
    {
        private string _animationName;
        private float _duration;
        private Cell _direction;

        public TimedAnimationJob(String animationName, float duration, Cell direction)
        {
            _animationName = animationName;
            _duration = duration;
            _direction = direction;
        }

        public void Start(GameEntity entity, IAnimator animator)
        {
            if (animator != null)
            {
                animator.Play(_animationName);
            }
        }

        public bool IsDone(GameEntity entity, IAnimator animator)
        {
            // Zero is not done: with duration 2 and dtime 0.5 per tick, the fifth Update brings it
            // to -0.5, and the next check ends the job.
            return animator == null || _duration < 0;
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
