/*
 * Takes a snapshot of the data with ToList at construction, so later changes to the source
 * sequence do not show here. Pages are not stored: each is computed on demand from ItemsPerPage.
 * SelectPage is the one place that wraps or clamps an index and raises OnSubsetChanged. The
 * SelectedPageIndex setter, NextPage and PreviousPage all go through it. Subset and PageItemCount
 * read the selected page again on every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Helper
{
    /// <summary>
    /// Splits a fixed copy of the data into pages of ItemsPerPage items. An endless list (the
    /// default) wraps around from the last page to the first and back; otherwise page indices are
    /// clamped to the existing pages.
    /// </summary>
    public class PagedList<T> : IPagedList, IEnumerable<T>
    {
        private readonly List<T> _items;
        private int _selectedPageIndex;

        public bool isEndlessList = true;

        public PagedList(int itemsPerPage, IEnumerable<T> data)
        {
            ItemsPerPage = itemsPerPage;
            _items = data.ToList();
        }

        public event EventHandler OnSubsetChanged;

        public int ItemsPerPage { get; private set; }

        public int PageCount
        {
            // Rounds up, so a last partial page still counts: 25 items at 10 per page give (25 +
            // 9) / 10 = 3 pages, and no items give 0.
            get { return (_items.Count + ItemsPerPage - 1) / ItemsPerPage; }
        }

        public int SelectedPageIndex
        {
            get { return _selectedPageIndex; }
            set { SelectPage(value); }
        }

        public IEnumerable<T> Subset
        {
            get { return GetPageSubset(_selectedPageIndex); }
        }

        public int PageItemCount
        {
            get { return Subset.Count(); }
        }

        public bool HasNextPage
        {
            // On an endless list, wrapping means any list with two or more pages always has a next
            // and a previous page.
            get { return isEndlessList ? PageCount > 1 : _selectedPageIndex < PageCount - 1; }
        }

        public bool HasPreviousPage
        {
            get { return isEndlessList ? PageCount > 1 : _selectedPageIndex > 0; }
        }

        /// <summary>
        /// The items of the given page; an index outside the pages wraps on an endless list and
        /// gives no items otherwise.
        /// </summary>
        public IEnumerable<T> GetPageSubset(int index)
        {
            int pageCount = PageCount;
            if (pageCount == 0)
            {
                return Enumerable.Empty<T>();
            }
            if (isEndlessList)
            {
                // The second modulo maps negative indices into range: -1 with 3 pages gives -1 % 3
                // = -1, then (-1 + 3) % 3 = 2, the last page.
                index = ((index % pageCount) + pageCount) % pageCount;
            }
            else if (index < 0 || index >= pageCount)
            {
                return Enumerable.Empty<T>();
            }
            // The last page may be short: page 2 of 25 items skips 20 and takes 5.
            return _items.Skip(index * ItemsPerPage).Take(ItemsPerPage);
        }

        public void SelectPage(int index)
        {
            int pageCount = PageCount;
            if (pageCount == 0)
            {
                // With no pages the only valid selection is 0.
                index = 0;
            }
            else if (isEndlessList)
            {
                index = ((index % pageCount) + pageCount) % pageCount;
            }
            else
            {
                // On a non-endless list the index is clamped, so 5 with 3 pages selects page 2.
                index = Math.Max(0, Math.Min(index, pageCount - 1));
            }

            // The event is skipped when the index does not change, e.g. NextPage on the last page
            // of a non-endless list.
            if (index == _selectedPageIndex)
            {
                return;
            }
            _selectedPageIndex = index;

            var handler = OnSubsetChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void NextPage()
        {
            SelectPage(_selectedPageIndex + 1);
        }

        public void PreviousPage()
        {
            SelectPage(_selectedPageIndex - 1);
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Enumerates every item, not only the selected page.
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
