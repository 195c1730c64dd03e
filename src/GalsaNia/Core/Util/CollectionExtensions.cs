using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Util
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Picks count different elements of source in random order (all of them when count is larger).
        /// </summary>
        public static IEnumerable<T> GetRandomDistinctElements<T>(this IEnumerable<T> source, int count)
        {
            var pool = source.ToList();
            for (var i = 0; i < count && pool.Count > 0; i++)
            {
                var index = UnityEngine.Random.Range(0, pool.Count);
                yield return pool[index];
                pool.RemoveAt(index);
            }
        }
    }
}
