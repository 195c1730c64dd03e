namespace GalsaNia.Core.Game.Input
{
    /// <summary>
    /// The park view the input manager's touches come from.
    /// </summary>
    public interface IWorldPositionProvider
    {
    }
}
