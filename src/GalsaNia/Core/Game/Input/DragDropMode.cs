/*
 * Lists the two drag-and-drop modes, Charge and Fill.
 */
namespace GalsaNia.Core.Game.Input
{
    public enum DragDropMode
    {
        Charge,
        Fill
    }
}
