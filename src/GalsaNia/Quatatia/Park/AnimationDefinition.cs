/*
 * A named animation spanning StartFrame to EndFrame.
 */
namespace GalsaNia.Quatatia.Park
{
  public class AnimationDefinition
  {
    public AnimationDefinition() {}

    public string Name { get; set; }
    public int StartFrame { get; set; }
    public int EndFrame { get; set; }
  }
}
