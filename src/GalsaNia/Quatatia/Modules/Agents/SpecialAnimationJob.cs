/*
 * Plays a named animation once, without looping, and counts as done when neither that name nor its
 * "_forward" variant is still playing. With no animator it is done at once. The direction is
 * stored only for GetJobDirection.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using UnityEngine;
namespace GalsaNia.Quatatia.Modules.Agents
{
    public class SpecialAnimationJob : IBehaviourJob
    {
        private string _animationName;
        private Cell _direction;

        public SpecialAnimationJob(string specialAnimationName, Cell direction)
        {
            _animationName = specialAnimationName;
            _direction = direction;
        }

        public virtual void Start(GameEntity entity, IAnimator animator)
        {
            if (animator != null)
            {
                animator.Play(_animationName, false);
            }
        }

        public virtual bool IsDone(GameEntity entity, IAnimator animator)
        {


            // Both names are checked because AgentModule may have switched to the "_forward"
            // variant, depending on the direction.
            return animator == null ? true : (!animator.IsPlaying(_animationName) && !animator.IsPlaying(_animationName + "_forward"));
        }

        public virtual void Update(GameEntity entity, IAnimator animator, float dtime)
        {

        }
        public Cell GetJobDirection()
        {
            return _direction; ;
        }
    }
}
