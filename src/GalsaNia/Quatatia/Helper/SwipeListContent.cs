/*
 * Types for a paged swipe list: a serializable margin, a content provider contract that builds,
 * fills, moves and deletes page objects and navigates between pages, and enums for the swipe
 * direction and the gesture that triggered it. The provider's events report finished content
 * updates, changes to the paged list or subset, jumps and page selections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Serializable, so Unity can store the four edge values in the inspector and in scene data.
    /// </summary>
    [Serializable]
	public struct Margin
	{
		public float Top;
		public float Bottom;
		public float Left;
		public float Right;
	}

    public interface ISwipeListContentProvider
    {
        // values need to be set before building or updating
        GridLayoutGroup LayoutGroup { set; }

        // building and updating
        void BuildPages(GameObject parent, Vector2 pageVec, bool isHorizontal);
        void BuildPage(GameObject parent, int pageIndex, Vector2 pageVec, bool isHorizontal, RectTransform firstPage);
        void UpdatePageContent(GameObject go, int index);
        void AddPageContent(GameObject go);
        void MovePageContent(GameObject go, GameObject newParent);
        void DeletePageContent(GameObject go);

        // navigation
        void NextPage();
        void PreviousPage();
        void JumpToPage(int index);
        void SelectPage(int index);

        void JumpToNextPage();
        void JumpToPrevPage();

        /// <summary>
        /// Only the current page index is settable; the previous index, the page count and the next
        /// and previous checks are read-only.
        /// </summary>
        int CurrentPageIndex { get; set; }
        int PreviousPageIndex { get; }
        int PageCount { get; }
        bool HasPrevPage { get; }
        bool HasNextPage { get; }

        // events
        event EventHandler OnUpdatePageContentFinished;
        event EventHandler OnPagedListChanged;
        event EventHandler OnSubsetChanged;
        event EventHandler OnJumpedToPage;
        event EventHandler OnPageSelected;

        IEnumerable GetSubset(int index);

        int GetIndexFor(GameObject go);
    }

    public enum SwipeDirection
    {
        Horizontal,
        Vertical
    }

    public enum SwipeTrigger
    {
        None,
        Left,
        Right,
        Up,
        Down
    }
}
