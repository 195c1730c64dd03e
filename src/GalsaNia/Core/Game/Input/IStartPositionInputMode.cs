namespace GalsaNia.Core.Game.Input
{
    /// <summary>
    /// An input mode that can be given the cell to start at.
    /// </summary>
    public interface IStartPositionInputMode
    {
        Cell StartPosition { set; }
    }
}
