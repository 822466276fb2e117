/*
 * Editable model of one news page with titles, descriptions, links and images, shown with a named
 * layout group and ordered by Priority.
 */
using System;
using System.Collections.Generic;

namespace Alvario.Modules.NewsLetter.Model
{
    public class NewsPage : INewsPageData
    {
        #region Functions

        #endregion

        #region Implementation of INewsPageData
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public ICollection<string> Titles { get; set; }
        public ICollection<string> Descriptions { get; set; }
        public ICollection<string> Links { get; set; }
        public ICollection<string> Images { get; set; }
        public string LayoutGroup { get; set; }
        public bool FetchAfterReading { get; set; }
        public bool AlreadyFetched { get; set; }
        public int Priority { get; set; }
        public object Id { get; set; }
        #endregion

        #region Implementation of IComparable
        /// <summary>
        /// Pages sort by Priority, lowest first, so priority 1 comes before 3. Comparing with an
        /// entry that is not an INewsPageData, such as a group, throws ArgumentException.
        /// </summary>
        public int CompareTo(INewsEntityData other)
        {
            var newsPageData = other as INewsPageData;
            if (newsPageData == null)
            {
                throw new ArgumentException("Cannot compare INewsPageData with INewsGroupData");
            }

            return Priority.CompareTo(newsPageData.Priority);
        }
        #endregion
    }
}
