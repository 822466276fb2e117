/*
 * Static helpers that sort news groups into buckets by category id and reorder a group collection
 * by start time in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvario.Modules.NewsLetter.Model
{
    public static class NewsSortingHelper
    {
        #region Enums

        public enum SortingMode
        {
            Ascending,
            Descending
        }
        #endregion

        #region Functions

        /// <summary>
        /// Keeps input order within each category: groups A (cat 1), B (cat 2), C (cat 1) give {1:
        /// [A, C], 2: [B]}. Keys are compared with the category objects' own Equals.
        /// </summary>
        public static IDictionary<object, ICollection<INewsGroupData>> SortNewsGroupsByCategories(ICollection<INewsGroupData> data)
        {
            var dct = new Dictionary<object, ICollection<INewsGroupData>>();
            foreach (var groupsData in data)
            {
                if (!dct.ContainsKey(groupsData.CategoryId))
                {
                    dct.Add(groupsData.CategoryId, new List<INewsGroupData>());
                }

                dct[groupsData.CategoryId].Add(groupsData);
            }
            
            return dct;
        }

        /// <summary>
        /// Sorts a copy ascending, reverses it for descending, then refills the caller's
        /// collection. A read-only collection is left unchanged, and because List.Sort is not
        /// stable, groups with equal start times may change places.
        /// </summary>
        public static void SortNewsGroupsByDate(ICollection<INewsGroupData> data, SortingMode sortingMode)
        {
            var sorted = data.ToList();
            //sort for ascending
            sorted.Sort(SortAscending);
            if (sortingMode == SortingMode.Descending)
            {
                sorted.Reverse();
            }

            if (data.IsReadOnly)
            {
                return;
            }

            data.Clear();
            foreach (var groupData in sorted)
            {
                data.Add(groupData);
            }
        }

        static int SortAscending(INewsGroupData data1, INewsGroupData data2)
        {
            return data1.StartTime.CompareTo(data2.StartTime);
        }
        #endregion
    }
}
