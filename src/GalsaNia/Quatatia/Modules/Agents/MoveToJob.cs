/*
 * Walks an entity in a straight line towards a target point at 1.3 units per second while playing
 * "walk". It turns the animator's Direction when the heading changes noticeably and flips the
 * entity according to the dominant axis. The job counts as done once the entity is within 0.1
 * units of the target.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using UnityEngine;
namespace GalsaNia.Quatatia.Modules.Agents
{
    public class MoveToJob : IBehaviourJob
    {
        /// <summary>
        /// Target in the same X/Y space as entity.Spatial.
        /// </summary>
        public Vector2 _targetPosition;

        private Vector2 _moveDirection;

        /// <summary>
        /// Forces a direction update on the first Update after Start.
        /// </summary>
        private bool _justStarted;

        public MoveToJob(Vector2 targetPosition)
        {
            _targetPosition = targetPosition;
        }

        public Cell GetJobDirection()
        {
            return Cell.GetCell(0, 0);
        }

        public void Start(GameEntity entity, IAnimator animator)
        {
            _justStarted = true;
            animator.Play("walk");
        }

        public bool IsDone(GameEntity entity, IAnimator animator)
        {
            Vector2 currentPosition = new Vector2(entity.Spatial.X, entity.Spatial.Y);
            // Checked at the start of the next Advance, after the move made by the previous
            // Update.
            return (currentPosition - _targetPosition).magnitude < 0.1f;
        }

        public void Update(GameEntity entity, IAnimator animator, float dtime)
        {
            bool updateDirection = false;

            Vector2 currentPosition = new Vector2(entity.Spatial.X, entity.Spatial.Y);
            Vector2 diff = _targetPosition - currentPosition;

            Vector2 desiredDirection = diff.normalized;
            // A dot product at or below 0.95 between unit vectors means the heading is off by
            // about 18 degrees or more; smaller changes leave the animation direction alone.
            if (_justStarted || (animator != null && Vector2.Dot(desiredDirection, animator.Direction.normalized) <= 0.95f))
            {
                updateDirection = true;
            }

            bool flip;
            // Same rule as in CallbackTimedAnimationJob: flip is true when X dominates, so
            // (0.8,-0.6) gives true and (0.6,-0.8) gives false.
            if (Mathf.Max(desiredDirection.x, desiredDirection.y) == Mathf.Max(Mathf.Abs(desiredDirection.x), Mathf.Abs(desiredDirection.y)))
            {
                flip = desiredDirection.x > desiredDirection.y;
            }
            else
            {
                flip = desiredDirection.x < desiredDirection.y;
            }
            if (entity.Spatial.Flipped != flip)
            {
                entity.Spatial.Flip();
            }

            _moveDirection = desiredDirection;
            // With dtime 0.1 the step is 0.13 units along the normalized direction.
            float moveTarget = dtime * 1.3f;
            float xPosition = entity.Spatial.X + moveTarget * desiredDirection.x;
            float yPosition = entity.Spatial.Y + moveTarget * desiredDirection.y;
            if (updateDirection)
            {
                // Target Y maps to negative world z for the animator.
                animator.Direction = new Vector3(_moveDirection.x, 0, -_moveDirection.y);
            }
            entity.Spatial.MoveTo(xPosition, yPosition);

            _justStarted = false;
        }
    }
}
