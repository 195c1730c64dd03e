using System;

namespace GalsaNia.Core.Helper
{
    /// <summary>
    /// A list shown one page at a time.
    /// </summary>
    public interface IPagedList
    {
        /// <summary>
        /// Raised when another page is selected.
        /// </summary>
        event EventHandler OnSubsetChanged;

        int SelectedPageIndex { get; set; }

        int PageCount { get; }

        /// <summary>
        /// Number of items on the selected page.
        /// </summary>
        int PageItemCount { get; }

        bool HasNextPage { get; }

        bool HasPreviousPage { get; }

        void NextPage();

        void PreviousPage();
    }
}
