/*
 * Event argument types sent through NewsLetterModule.UserClickHandler: an empty base so that one
 * handler type covers every case, one variant carrying the clicked link with its page, and one
 * carrying the entries collected when the popup closes.
 */
using System;
using System.Collections.Generic;

namespace Alvario.Modules.NewsLetter.Model
{
    public class NewsEntityEventArgs : EventArgs
    {
        #region Functions

        #endregion
    }

    public class NewsEntityClickedLinkEventArgs : NewsEntityEventArgs
    {
        #region Variables

        public readonly INewsPageData Data;
        public readonly string Link;
        #endregion

        #region Functions

        public NewsEntityClickedLinkEventArgs(INewsPageData data, string link)
        {
            Data = data;
            Link = link;
        }
        #endregion
    }

    public class NewsEntityClosedPopUpEventArgs : NewsEntityEventArgs
    {
        #region Variables

        /// <summary>
        /// Filled by NewsLetterModule.GetFetchedData with the groups and pages still to report.
        /// </summary>
        public readonly ICollection<INewsEntityData> FetchedData;
        #endregion

        #region Functions

        public NewsEntityClosedPopUpEventArgs(ICollection<INewsEntityData> fetchedData)
        {
            FetchedData = fetchedData;
        }
        #endregion
    }
}
