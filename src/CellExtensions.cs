/*
 * Maps grid cells into world space, with a cell's X along +x and its Y along -z, and outlines them
 * as editor gizmos.
 */
using GalsaNia.Core.Game;
using UnityEngine;

public static class CellExtensions 
{
	public static void DrawGizmo (this Cell @this, Color color, bool xed) {
		Gizmos.color = color;

		// The corners are p1 at the cell origin, p2 one unit right, p4 one unit further along -z
		// and p3 diagonally opposite p1; xed also draws both diagonals.
		Vector3 p1 = new Vector3 (@this.X, 0, -1 * @this.Y);
		Vector3 p2 = p1 + Vector3.right;
		Vector3 p4 = p1 - Vector3.forward;
		Vector3 p3 = p4 + Vector3.right;

        Gizmos.DrawLine(p1, p2);
		Gizmos.DrawLine(p2, p3);
		Gizmos.DrawLine(p3, p4);
		Gizmos.DrawLine(p4, p1);
		if (!xed) return;

		Gizmos.DrawLine(p3, p1);
		Gizmos.DrawLine(p4, p2);
	}

	public static Vector3 ToVector3 (this Cell @this) {
		return new Vector3(@this.X, 0 , -@this.Y);
	}
}
