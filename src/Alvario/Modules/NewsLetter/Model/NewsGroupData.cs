/*
 * Editable news group model that holds its pages in NewsEntities, with a category id used for
 * grouping and a start time used for ordering.
 */
using System;
using System.Collections.Generic;

namespace Alvario.Modules.NewsLetter.Model
{
    public class NewsGroupData : INewsGroupData
    {
        #region Functions

        public NewsGroupData()
        {
        }
        #endregion

        #region Implementation of INewsEntityData
        public object Id { get; set; }
        public bool FetchAfterReading { get; set; }
        public bool AlreadyFetched { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public ICollection<INewsEntityData> NewsEntities { get; set; }
        #endregion

        #region Implementation of INewsGroupData
        public string Title { get; set; }
        public object CategoryId { get; set; }
        #endregion
        #region Implementation of IComparable
        /// <summary>
        /// Groups sort by StartTime, earliest first; unlike NewsPage, any INewsEntityData can be
        /// compared.
        /// </summary>
        public int CompareTo(INewsEntityData other)
        {
            return StartTime.CompareTo(other.StartTime);
        }
        #endregion
    }
}
