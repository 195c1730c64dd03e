namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// A module narrowing which of the entity's cells react to a tap.
    /// </summary>
    public interface IConstrainedClickArea
    {
        bool IsClickableCell(Cell cell);
    }
}
