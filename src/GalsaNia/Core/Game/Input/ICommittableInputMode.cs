using GalsaNia.Quatatia.Input.Scripts;

namespace GalsaNia.Core.Game.Input
{
    /// <summary>
    /// An input mode ended with the OK / cancel buttons; the buttons register themselves here.
    /// </summary>
    public interface ICommittableInputMode
    {
        PlacementButtonProvider ButtonProvider { set; }
    }
}
