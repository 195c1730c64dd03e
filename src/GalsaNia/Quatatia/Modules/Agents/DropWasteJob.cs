/*
 * One-shot special animation with no facing. When started, it also spawns a smiley and clears the
 * waste bin need on every ParkVisitorBehaviour of the entity's agent module. It ends like any
 * SpecialAnimationJob, when the animation stops playing.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Park;
using UnityEngine;
namespace GalsaNia.Quatatia.Modules.Agents
{
    public class DropWasteJob : SpecialAnimationJob
    {
        public DropWasteJob(string specialAnimationName) : base(specialAnimationName, Cell.GetCell(0, 0))
        {
        }

        public override void Start(GameEntity entity, IAnimator animator)
        {
            base.Start(entity, animator);

            // The entity must have an AgentModule, because the module is used here without a null
            // check.
            foreach (IAgentBehaviour behaviour in entity.GetModule<AgentModule>().Behaviours)
            {
                if (behaviour is ParkVisitorBehaviour)
                {
                    ParkVisitorBehaviour visitorBehaviour = behaviour as ParkVisitorBehaviour;
                    // Passes the current relative happiness and that value minus one.
                    visitorBehaviour.SpawnSmiley(visitorBehaviour.RelativeHappyness, visitorBehaviour.RelativeHappyness-1);
                    visitorBehaviour.ResetNeed(JobType.Wastebins);
                }
            }
        }

        public override void Update(GameEntity entity, IAnimator animator, float dtime)
        {
            base.Update(entity, animator, dtime);
          
        }
    }
}
