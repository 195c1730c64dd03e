/*
 * Lays out table children in a grid using each child's own widget bounds. A first pass measures
 * every child and builds up the column and row bounds. A second pass places each child
 * left-aligned in its column and offsets it vertically by its row. Setting columns to zero or less
 * keeps all children in one row.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
    public class CardBarTable : UITable
    {
        protected override void RepositionVariableSize(List<Transform> children)
        {
            float xOffset = 0f;
            float yOffset = 0f;

            // For example, 6 children in 3 columns give 3 rows, one more than are filled; zero
            // columns gives a single row holding all children.
            int rows = (columns > 0) ? (children.Count / columns) + 1 : 1;
            int cols = (columns > 0) ? columns : children.Count;
            // Filled as [row, column], and sized rows by columns to match.
            Bounds[,] bounds = new Bounds[rows,cols];
            
            // Column and row bounds start as zero-size boxes at the origin, so each combined box
            // also spans the origin.
            Bounds[] colBounds = new Bounds[cols]; 
            Bounds[] rowBounds = new Bounds[rows];

            int row = 0;
            int col = 0;
            for (int i = 0, imax = children.Count; i < imax; ++i)
            {
                Transform t = children[i];
                Bounds b = new Bounds();
                // Only widgets on the child itself count; a child without one keeps empty bounds
                // at its origin.
                UIWidget[] widgets = t.GetComponents<UIWidget>();

                // Figure out the combined bounds
                Vector3 endMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 endMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                
                Matrix4x4 toLocal = t.worldToLocalMatrix;
                bool found = false;
                for (int b2 = 0, blen = widgets.Length; b2 < blen; ++b2)
                {
                    UIWidget w = widgets[b2];
                    Vector3[] corners = w.worldCorners;

                    for (int j = 0; j < 4; ++j)
                    {
                        Vector3 v = toLocal.MultiplyPoint3x4(corners[j]);
                        endMax = Vector3.Max(v, endMax);
                        endMin = Vector3.Min(v, endMin);
                    }

                    found = true;
                }

                if (found)
                {
                    b = new Bounds(endMin, Vector3.zero);
                    b.Encapsulate(endMax);
                }

                Vector3 scale = t.localScale;
                b.min = Vector3.Scale(b.min, scale);
                b.max = Vector3.Scale(b.max, scale);
                bounds[row, col] = b;
                colBounds[col].Encapsulate(b);
                rowBounds[row].Encapsulate(b);

                if (++col >= columns && columns > 0)
                {
                    col = 0;
                    row++;
                }
            }

            col = 0;
            row = 0;

            for (int i = 0, imax = children.Count; i < imax; ++i)
            {
                Transform t = children[i];
                Bounds b = bounds[row, col];
                Bounds cb = colBounds[col];
                Bounds rb = rowBounds[row];
                Vector3 pos = t.localPosition;
                
                // Together these lines reduce to xOffset - cb.min.x + padding.x, so the column's
                // left edge lands at xOffset plus padding, for example 5 with padding 5 in the
                // first column.
                pos.x = xOffset + b.extents.x - b.center.x;
                pos.x += b.min.x - cb.min.x + padding.x;

                if (direction == Direction.Down)
                {
                    // Puts the child's top at -yOffset, then shifts it by half the gap between its
                    // height and its row's height and by the padding.
                    pos.y = -yOffset - b.extents.y - b.center.y;
                    pos.y += ((b.max.y - b.min.y) - (rb.max.y - rb.min.y)) * 0.5f - padding.y;
                }
                else
                {
                    pos.y = yOffset + (b.extents.y - b.center.y);
                    pos.y -= ((b.max.y - b.min.y) - (rb.max.y - rb.min.y)) * 0.5f - padding.y;
                }

                // For example, a 100-wide column with padding 5 moves the next column's start by
                // 110.
                xOffset += cb.max.x - cb.min.x + padding.x * 2f;
                t.localPosition = pos;

                if (++col >= columns && columns > 0)
                {
                    col = 0;
                    row++;
                    xOffset = 0f;
                    // A new row restarts x at 0 and advances the y offset by the row height plus
                    // twice the padding.
                    yOffset += rb.size.y + padding.y * 2f;
                }

            }
        }
    }
}
