using System.Collections.Generic;

namespace GalsaNia.Core.Util
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Picks count elements at random positions, no position twice, in random order. Asking
        /// for more elements than the list holds returns all of them.
        /// </summary>
        public static IEnumerable<T> GetRandomDistinctElements<T>(this IList<T> list, int count)
        {
            var remaining = new List<T>(list);
            var result = new List<T>();
            while (result.Count < count && remaining.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, remaining.Count);
                result.Add(remaining[index]);
                remaining.RemoveAt(index);
            }
            return result;
        }
    }
}
