/*
 * Drives one agent entity: each Advance retires the finished head job, lets every behaviour add
 * jobs to a shared queue, then starts and updates whichever job is at the head, falling back to a
 * looping "idle" animation when the queue is empty. The module also acts as the jobs' animator,
 * turning a named animation plus a facing Direction into the SetAnimator's forced animation name
 * and a mirrored or unmirrored sprite scale. SetAnimator must be assigned before Advance or Play
 * run, because Play writes to it without a check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Core.Game;
using UnityEngine;
using GalsaNia.Core.Game.Entities;
namespace GalsaNia.Quatatia.Modules.Agents
{
    public class AgentModule : IGameEntityModule, GalsaNia.Quatatia.Park.IAnimator
    {
        /// <summary>
        /// Raised in the constructor and lowered in the finalizer, so it counts instances not yet
        /// finalized rather than instances still in use.
        /// </summary>
        public static int InstanceCount = 0;

        private List<IAgentBehaviour> _behaviours;
        /// <summary>
        /// Shared with every behaviour through FillQueue; the job at the head of the queue is the
        /// one that runs.
        /// </summary>
        private Queue<IBehaviourJob> BehaviourJobs = new Queue<IBehaviourJob>();

        /// <summary>
        /// The queue head that has already had Start called; it is compared by reference to detect
        /// a new head.
        /// </summary>
        private IBehaviourJob _currentJob;
        private Vector3 _direction;
        private GameEntity _owner;
        private string _baseAnimationName;
        private string _baseAnimationNameForward;
        private SetAnimator _setAnimator;


        public AgentModule(params IAgentBehaviour[] behaviours)
        {
            _behaviours = new List<IAgentBehaviour>(behaviours);
            InstanceCount++;
        }
        public GameEntity Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                // Behaviours that are also entity modules get the same owner, so they can read it
                // later.
                _owner = value;
                foreach (IGameEntityModule module in _behaviours.OfType<IGameEntityModule>())
                {
                    module.Owner = value;
                }
            }
        }

        public IEnumerable<IAgentBehaviour> Behaviours
        {
            get { return _behaviours; }
        }

        ~AgentModule()
        {
            InstanceCount--;
        }

        public void AddBehaviourJob(IBehaviourJob job)
        {
            BehaviourJobs.Enqueue(job);
        }

        public void Advance(float dtime)
        {
            // Retiring first relies on the current job still being the queue head; if a behaviour
            // replaced the queue, the reference check below starts the new head instead.
            if (_currentJob != null && _currentJob.IsDone(Owner, this))
            {
                BehaviourJobs.Dequeue();
                _currentJob = null;
            }
            foreach (var behaviour in _behaviours)
            {
                behaviour.FillQueue(BehaviourJobs, Owner, dtime);
            }
            if (BehaviourJobs.Count > 0)
            {
                // Start runs once per job object, and a job that is already current only gets
                // Update. A new head also gets its first Update in the same call.
                if (_currentJob != BehaviourJobs.Peek())
                {
                    _currentJob = BehaviourJobs.Peek();
                    _currentJob.Start(Owner, this);
                }
                _currentJob.Update(Owner, this, dtime);
            }
            else
            {
                Play("idle");
            }
        }

        public bool IsPlaying(string animationName)
        {
            return this.SetAnimator != null && this.SetAnimator.ForceAnimation == animationName && !this.SetAnimator.AnimationFinished;
        }

        public void Play(string animationName, bool loop = true, int startFrame = 0)
        {
            _baseAnimationName = animationName;
            // RefreshForceAnimation chooses between the base name and this "_forward" name from
            // the current Direction.
            _baseAnimationNameForward = animationName + "_forward";
            this.SetAnimator.LoopAnimation = loop;
            RefreshForceAnimation();
        }

        private void RefreshForceAnimation()
        {
            // Picks the "_forward" variant when the largest component points to +x or -z. For
            // (1,0,0) both sides are 1, and for (0,0,-1) both are 1, while (-1,0,0) gives 0
            // against 1 and uses the base name. A zero direction also counts as forward.
            if (Mathf.Max(_direction.x, -_direction.z) == Mathf.Max(Mathf.Abs(_direction.x), Mathf.Abs(-_direction.z)))
            {
                this.SetAnimator.ForceAnimation = _baseAnimationNameForward;
            }
            else
            {
                this.SetAnimator.ForceAnimation = _baseAnimationName;
            }
            FlipTo(Direction);
        }

        private void FlipTo(Vector3 dir)
        {
            // Mirrors the sprite when the x component dominates; ties such as (1,0,-1) stay
            // unmirrored.
            if (Math.Abs(dir.x) > Math.Abs(dir.z))
            {
                this.SetAnimator.transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                this.SetAnimator.transform.localScale = new Vector3(1, 1, 1);
            }

        }
        public Vector3 Direction
        {
            get { return _direction; }
            set
            {
                _direction = value;
                // Setting a direction reapplies the current animation name, so the variant and the
                // mirroring follow the new heading.
                RefreshForceAnimation();
            }
        }
        public bool TriedToAssignAnimator { get; private set; }

        public SetAnimator SetAnimator
        {
            get { return _setAnimator; }
            set
            {
                _setAnimator = value;
                // Set on every assignment, including null.
                this.TriedToAssignAnimator = true;
            }
        }
    }
}
