/*
 * Models a park visitor's needs and turns them into job choices and mood. On each new cell,
 * OnNewCell raises every need by its step rate and lowers it by the local influence for its job
 * type. It then sets each job's probability to the square of its need and sets happiness to one
 * minus the largest need. When a job finishes, its probability and need drop to zero, a matching
 * BubbleNeed is cleared, and a pending RelativeHappyness change queues a reaction animation and
 * publishes MoodChanged.
 */
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Influence;
using GalsaNia.Quatatia.Modules.Jobs;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Visitors {

    using Core.Game.Entities;
    using Moods;
    using Core.Game;
    using Core.Service;
    using Core.Messages;
    using Needs;

    public class ParkVisitorBehaviour : JobBehaviour, IGameEntityModule, INeedProvider {

        /// <summary>
        /// Incremented by the constructor and decremented by the finalizer, so it counts instances
        /// constructed and not yet finalized.
        /// </summary>
        public static int InstanceCount;

        /// <summary>
        /// Null means no target need; HasTargetNeed and OnJobDone test against null.
        /// </summary>
        public JobType BubbleNeed { get; set; }

        public GameEntity Owner { get; set; }

        public float GetHappyness() {
            return _happyness; }

        public Cell CurrentCell { get { return _currentCell; } }

        public Happyness RelativeHappyness {
            get { return _relativeHappyness; }
            // Only a real change records the previous value for UpdateRelativeHappyness to compare
            // against; two changes before an update leave the middle value as the old one.
            set {
                if (_relativeHappyness != value) {
                    _oldRelativeHappyness = _relativeHappyness;
                    _relativeHappyness = value;
                }
            }
        }

        public ParkVisitorBehaviour(IJobProviderRegistry jobProviderRegistry, IInfluenceMap influence)
            : base(jobProviderRegistry) {

            // Every job starts at probability 1 until the first OnNewCell replaces these values
            // with squared needs.
            _jobPossiblities = new[] {
                new JobPossiblity {jobType = JobType.Food, animationName="warten", probability=1},
                new JobPossiblity {jobType = JobType.Enclosures, animationName="warten", probability=1},
                new JobPossiblity {jobType = JobType.Decorations, animationName="warten", probability=1},
                new JobPossiblity {jobType = JobType.Souvenirs, animationName="warten", probability=1},
                new JobPossiblity {jobType = JobType.Toilets, animationName="warten", probability=1},
                new JobPossiblity {jobType = JobType.Wastebins, animationName="warten", probability=1}
            };
            _needs = new Dictionary<JobType, Need>();
            // Arguments are the per-step rise and the pass-by factor for influence; Food,
            // Souvenirs and Toilets have factor 0, so local influence never lowers them.
            _needs[JobType.Food] = new Need(0.03f, 0, JobType.Food);
            _needs[JobType.Enclosures] = new Need(0.1f, 0.05f, JobType.Enclosures);
            _needs[JobType.Decorations] = new Need(0.03f, 0.3f, JobType.Decorations);
            _needs[JobType.Souvenirs] = new Need(0.03f, 0, JobType.Souvenirs);
            _needs[JobType.Toilets] = new Need(0.03f, 0, JobType.Toilets);
            _needs[JobType.Wastebins] = new Need(0.03f, 0.3f, JobType.Wastebins);
            _influenceMap = influence;
            ++InstanceCount;
        }

        ~ParkVisitorBehaviour() {
            --InstanceCount;
        }

        public bool HasTargetNeed() {
            return BubbleNeed != null;
        }

        /// <summary>
        /// Needs change before probabilities and happiness are derived from them, so both reflect
        /// this cell.
        /// </summary>
        protected override void OnNewCell(GameEntity owner, Cell currentCell) {
            _currentCell = currentCell;
            RaiseNeeds();
            ApplyLocalInfluence(currentCell);
            AdjustJobPossiblityProbabilities();

            UpdateHappyness();
        }

        private void AdjustJobPossiblityProbabilities() {
            foreach (JobPossiblity jp in _jobPossiblities) {
                // Squaring favours pressing needs: 0.5 gives 0.25, 0.9 gives 0.81 and a met need
                // of 0 gives 0.
                jp.probability = (float)Math.Pow(_needs[jp.jobType].Current, 2);
            }
        }

        private void RaiseNeeds() {
            foreach (var kvp in _needs) {
                var need = kvp.Value;
                need.Current += need.ChangePerStep;
            }
        }

        private void ApplyLocalInfluence(Cell cell) {
            var influenceData = _influenceMap.GetInfluence(cell);
            foreach (var kvp in _needs) {
                var need = kvp.Value;
                // Example: Decorations at 0.5 rises to 0.53 and, with an influence of 1, drops by
                // 0.3 to 0.23; the Current setter stops it at 0.
                need.Current -= need.PassByModifier * influenceData.GetInfluence(need.JobType);
            }
        }

        private void UpdateHappyness() {
            // The worst need decides: needs of 0.2 and 0.7 give min(1, 0.8, 0.3) = 0.3.
            _happyness = 1;
            foreach (var kvp in _needs) {
                var need = kvp.Value;
                _happyness = Math.Min(_happyness, 1 - need.Current);
            }
        }

        protected override IEnumerable<JobPossiblity> GetPossibilities() {
            return _jobPossiblities;
        }

        protected override void OnJobDone(JobType jobType) {
            foreach (JobPossiblity jp in _jobPossiblities) {
                if (jp.jobType == jobType) {
                    // A zero probability keeps this job from coming up again until the next
                    // OnNewCell recomputes it.
                    jp.probability = 0;
                }
            }
            // ResetNeed and GetNeedValue index the dictionary directly, so a job type outside the
            // six needs throws KeyNotFoundException.
            ResetNeed(jobType);

            if (jobType == BubbleNeed) {
                BubbleNeed = null;
            }

            UpdateRelativeHappyness();
        }

        public void ResetNeed(JobType jobType) {
            _needs[jobType].Current = 0;
        }

        /// <summary>
        /// When a change is pending, it queues "freuen" for a rise or "aergern" for a drop at cell
        /// (0, 0) and publishes the change. It then syncs the old value so the same change is not
        /// reported twice, and returns true.
        /// </summary>
        private bool UpdateRelativeHappyness() {
            if (_relativeHappyness != _oldRelativeHappyness) {
                if (_relativeHappyness > _oldRelativeHappyness) {
                    _unqueuedJobs.Enqueue(new SpecialAnimationJob("freuen", Cell.GetCell(0, 0)));
                }
                if (_relativeHappyness < _oldRelativeHappyness) {
                    _unqueuedJobs.Enqueue(new SpecialAnimationJob("aergern", Cell.GetCell(0, 0)));
                }
                SpawnSmiley(_oldRelativeHappyness, _relativeHappyness);
                _oldRelativeHappyness = _relativeHappyness;
                return true;
            }

            return false;
        }

        public void SpawnSmiley(Happyness oldRelativeHappyness, Happyness relativeHappyness) {
            if (oldRelativeHappyness != relativeHappyness) {
                var messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
                messageBus.Publish(new MoodChanged(this, oldRelativeHappyness, relativeHappyness, _currentCell));
            }
        }

        public float GetNeedValue(JobType need) {
            return _needs[need].Current;
        }

        public float GetYLocation() {
            return Owner.Spatial.Y;
        }

        public float GetXLocation() {
            return Owner.Spatial.X;
        }

        #region needs

        /// <summary>
        /// Current is clamped to 0 through 1 on every assignment, while both rates are fixed at
        /// construction.
        /// </summary>
        protected class Need {
            public Need(float changePerStep, float passByModifier, JobType jobType) {
                ChangePerStep = changePerStep;
                PassByModifier = passByModifier;
                JobType = jobType;
            }

            public float ChangePerStep { get; private set; }

            public float PassByModifier { get; private set; }

            public float Current {
                get { return _current; }
                set { _current = Math.Min(1, Math.Max(0, value)); }
            }

            public JobType JobType { get; private set; }

            private float _current;
        }

        private readonly JobPossiblity[] _jobPossiblities;
        private float _happyness;
        private Dictionary<JobType, Need> _needs = new Dictionary<JobType, Need>();

        private Happyness _relativeHappyness = Happyness.HAPPY;
        private Happyness _oldRelativeHappyness = Happyness.HAPPY;

        private IInfluenceMap _influenceMap;

        private Cell _currentCell;

        public int Age { get; set; }

        #endregion needs
    }
}
