/*
 * Immutable placement for TutorialPointer: offsets added to its local position, sprite rotation in
 * degrees about the forward axis, and seconds before the sprite shows.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class PointerConfig
    {
        public PointerConfig(float offsetX, float offsetY, float rotation, float delay)
        {
            OffsetX = offsetX;
            OffsetY = offsetY;
            Rotation = rotation;
            Delay = delay;
        }

        public float OffsetX { get; private set; }

        public float OffsetY { get; private set; }

        public float Rotation { get; private set; }

        public float Delay { get; private set; }
    }
}
