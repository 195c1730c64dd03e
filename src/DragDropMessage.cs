/*
 * Carries the dragged object and its target cell; both drag-drop input modes publish it when an
 * object is dropped on a cell.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

public class DragDropMessage : MessageBase
{
	private readonly object _draggedObject;
	private readonly Cell _dragTarget;

	public DragDropMessage(object sender, object draggedObject, Cell dragTarget) : base(sender)
	{
		_draggedObject = draggedObject;
		_dragTarget = dragTarget;
	}

	public object DraggedObject
	{
		get { return _draggedObject; }
	}

	public Cell DragTarget
	{
		get { return _dragTarget; }
	}
}
