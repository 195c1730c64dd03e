/*
 * Editor helper bound to a GameEntity that exposes its cell and, when selected in the scene view,
 * outlines each cell it occupies with translucent white gizmos.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game;
using UnityEngine;

public class GameEntityEditorComponent : MonoBehaviour
{
	private GameEntity _subject;

	public GameEntity Subject
	{
		set
		{
			_subject = value;
		}
	}

	public Cell Position
	{
		get
		{
			return _subject.Spatial.Cell;
		}
	}

	public void OnDrawGizmosSelected()
	{
		if (_subject == null || _subject.Spatial == null)
		{
			return;
		}

		CellSet occupiedCells = _subject.Spatial.OccupiedCells;

		if (occupiedCells == null)
		{
			return;
		}

		Color color = new Color(1, 1, 1, 0.5f);

		foreach (Cell cell in occupiedCells)
		{
			cell.DrawGizmo(color, false);
		}
	}
}
