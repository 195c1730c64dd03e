/*
 * Samples the influence map around a cell with a normalized round kernel. The kernel is a square
 * of side 2 × radius + 1. Each position is weighted 1 / (distance from centre + 1), and the
 * weights are scaled to sum to 1.
 */
using System;
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Modules.Influence
{
    public class InfluenceProbe
    {
        private float[,] _kernel;

        private int _radius;

        public InfluenceProbe(IInfluenceMap map, int radius)
        {
            _radius = radius;
            SetKernel(radius);
        }
        
        /// <summary>
        /// Adds into result without clearing it first, so the caller must pass empty data for a
        /// plain weighted average.
        /// </summary>
        public void Sample(IInfluenceMap map, Cell cell, IInfluenceData result)
        {
            for (var x = 0; x < _kernel.GetLength(0); x++)
            {
                for (var y = 0; y < _kernel.GetLength(1); y++)
                {
                    var kernelValue = _kernel[x, y];
                    // Kernel index (x, y) maps to offsets from -radius to +radius around the cell.
                    var influence = map.GetInfluence(Cell.GetCell(cell.X - _radius + x, cell.Y - _radius + y));
                    if (influence != null)
                    {
                        result.AddWeighted(influence, kernelValue);
                    }
                }
            }
        }

        public void SetKernel(int radius)
        {
            _kernel = new float[1 + radius * 2, 1 + radius * 2];
            var sum = 0f;
            for (var x = 0; x < _kernel.GetLength(0); x++)
            {
                for (var y = 0; y < _kernel.GetLength(1); y++)
                {
                    // since we want a round shape, not a square, we'll need the deltas.
                    float dx = (x - radius);
                    float dy = (y - radius);
                    // and we'll have to calc the distance between the point and the center
                    var distance = (float)Math.Sqrt(dx * dx + dy * dy);
                    // With radius 1, the centre is 1, the four sides 0.5 and the corners about
                    // 0.414, for a total of about 4.657.
                    var value = 1 / (distance + 1);
                    sum += value;
                    _kernel[x, y] = value;
                }
            }

            // normalize to 0-1 range
            for (var x = 0; x < _kernel.GetLength(0); x++)
            {
                for (var y = 0; y < _kernel.GetLength(1); y++)
                {
                    // After dividing by the sum for radius 1, the centre is about 0.215, a side
                    // about 0.107 and a corner about 0.089.
                    _kernel[x, y] = _kernel[x, y] / sum;
                } 
            }
        }
    }
}
