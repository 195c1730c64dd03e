/*
 * Entity module contract exposing an entity's needs, happiness, age and x and y location;
 * BubbleNeed holds one JobType that callers can read and replace.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Moods;

namespace GalsaNia.Quatatia.Modules.Needs
{
    public interface INeedProvider : IGameEntityModule
    {
        JobType BubbleNeed
        {
            get;
            set;
        }
        bool HasTargetNeed();
        float GetNeedValue(JobType need);
        /// <summary>
        /// GetHappyness gives a float score, separate from the four-level RelativeHappyness
        /// property below.
        /// </summary>
        float GetHappyness();
        Happyness RelativeHappyness
        {
            get;
            set;
        }
        int Age
        {
            get;
            set;
        }
        float GetYLocation();
        float GetXLocation();
    }
}
