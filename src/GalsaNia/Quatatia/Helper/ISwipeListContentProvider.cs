using System;
using System.Collections;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Pages of a swipe list, as the pager, nav bar and wrap content see them.
    /// </summary>
    public interface ISwipeListContentProvider
    {
        event EventHandler OnJumpedToPage;

        event EventHandler OnSubsetChanged;

        int CurrentPageIndex { get; }

        int PageCount { get; }

        IEnumerable GetSubset(int index);

        int GetIndexFor(GameObject go);

        void UpdatePageContent(GameObject go, int index);

        void ClearContent();

        void NextPage();

        void PreviousPage();

        void JumpToPage(int index);

        void JumpToNextPage();

        void JumpToPrevPage();
    }
}
