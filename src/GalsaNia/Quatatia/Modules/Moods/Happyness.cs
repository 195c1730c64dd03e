/*
 * Mood levels from SAD at 0 up to VERY_HAPPY at 3, so larger values rank as happier.
 */
namespace GalsaNia.Quatatia.Modules.Moods
{
    public enum Happyness
    {
        SAD = 0,
        NEUTRAL = 1,
        HAPPY = 2,
        VERY_HAPPY = 3
    }
}
