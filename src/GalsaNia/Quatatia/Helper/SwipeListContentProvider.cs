using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GalsaNia.Core.Helper;

namespace GalsaNia.Quatatia.Helper
{
	/// <summary>
	/// Provides the content of the list component.
	/// </summary>
	public class SwipeListContentProvider<Comp, Type> : ISwipeListContentProvider
						where Comp : UnityEngine.Component
	{
		/// <summary>
		/// Called once per slot with the data item for that slot and the slot's position within the
		/// page, not the position in the whole list.
		/// </summary>
		public delegate void UpdateViewModel(Comp comp, Type data, int index);
		/// <summary>
		/// Called for slots left over when a page has fewer items than ItemsPerPage, so stale
		/// content from an earlier page can be cleared.
		/// </summary>
		public delegate void ResetViewModel(Comp comp, int index);
		public delegate bool FindData(Type data);

		public UpdateViewModel UpdateDelegate;
		public ResetViewModel ResetDelegate;

		private readonly SwipeListConfig _config;
		private PagedList<Type> _pagedList;
		private readonly UIFastSwiper _pageJumper;

		private Dictionary<GameObject, Comp[]> _pages;
		/// <summary>
		/// Maps each page GameObject to the page index it last displayed; UpdatePageContent uses it
		/// to skip redundant refreshes.
		/// </summary>
		private Dictionary<GameObject, int> _currentPages = new Dictionary<GameObject, int>();

		private EventHandler OnJumpedToPageInvoker;
		private EventHandler OnSubsetChangedInvoker;
		
		/// <summary>
		/// Create a new SwipeListContentProvider that handles the  content of the provied SwipeListController
		/// </summary>
		/// <param name="SwipeListConfig">Conifguation for the list.</param>
		public SwipeListContentProvider(SwipeListConfig config)
		{
			_config = config;
			_pages = new Dictionary<GameObject, Comp[]>();
			_pageJumper = _config.GetComponentInChildren<UIFastSwiper>();
		}

		
		/// <summary>
		/// Event that sends a notification when jumping to a page.
		/// </summary>
		public event EventHandler OnJumpedToPage {
			add {
				OnJumpedToPageInvoker += value;
			}
			remove {
				OnJumpedToPageInvoker -= value;
			}
		}
		
		/// <summary>
		/// Event that sends a notification when the selected subset of the provided data is changed.
		/// </summary>
		public event EventHandler OnSubsetChanged {
			add {
				OnSubsetChangedInvoker += value;
			}
			remove {
				OnSubsetChangedInvoker -= value;
			}
		}
		
		/// <summary>
		/// This method is not used in the SwipeListContentProvider class.
		/// </summary>
		/// <param name='index'></param>
		IEnumerable ISwipeListContentProvider.GetSubset(int index)
		{
			throw new NotImplementedException("Use GetSubset<T>(int index) Instead.");
		}

		/// <summary>
		/// Gets or Sets the index of the current page.
		/// </summary>
		/// <value>The index of the curent page.</value>
		public int CurrentPageIndex {
			get {
				return _pagedList.SelectedPageIndex;
			}
			set {
				Debug.Log("2 set page " + value);
				_pagedList.SelectedPageIndex = value;
			}
		}
		
		/// <summary>
		/// Gets the number of pages.
		/// </summary>
		/// <value>The number of pages.</value>
		public int PageCount {
			get {
				return _pagedList.PageCount;
			}
		}
		
		/// <summary>
		/// Create objects that will be used for displaying the content of a page.
		/// </summary>
		/// <param name="GameObject">Parent to the new object.</param>
		public void AddPageContent(GameObject go)
		{
			// If page objects are not already created
			if (!_pages.ContainsKey(go)) {
				// One slot per item on a page, so every page GameObject always holds exactly
				// ItemsPerPage components.
				_pages.Add(go, new Comp[_config.ItemsPerPage]);

				// Create the objects that will be containing the content
				for (int i = 0; i < _config.ItemsPerPage; ++i) {
					var obj = NGUITools.AddChild(go, _config.Prefab);
					_pages[go][i] = obj.GetComponent<Comp>();
				}
			}
		}
		
		/// <summary>
		/// Removes all added objects (unity engine) containing the component content.
		/// </summary>
		public void ClearContent()
		{
			// Clear all current components
			foreach (GameObject parent in _pages.Keys) {
				foreach (Transform child in parent.transform) {
					GameObject.Destroy(child.gameObject);
				}

				// Destroy only takes effect at the end of the frame, so this reposition may still
				// see the children being removed.
				parent.GetComponent<UITable>().Reposition();
			}

			// Create new component
			_pages = new Dictionary<GameObject, Comp[]>();
			_currentPages = new Dictionary<GameObject, int>();
		}
		
		/// <summary>
		/// Gets the created components that is available, including the ones thata are not visible.
		/// </summary>
		public List<Comp> GetComponents ()
		{
			var retVal = new List<Comp>();

			foreach (Comp[] container in _pages.Values) {
				retVal.AddRange(container);
			}

			return retVal;
		}
		
		/// <summary>
		/// Gets an array of components available for the current page.
		/// </summary>
		public Comp[] GetComponentsForCurrentPage()
		{
			var parent = _config.GetCurrentVisiblePage();
			if (parent != null && _pages.ContainsKey(parent)) {
				return _pages[parent];
			}

			return new Comp[]{};
		}
		
		/// <summary>
		/// Gets the page index for a object.
		/// </summary>
		/// <returns>The index of the object.</returns>
		/// <param name="GameObject">The object to retrieve the index for.</param>
		public int GetIndexFor(GameObject go)
		{
			if (_currentPages.ContainsKey(go)) {
				return _currentPages[go];
			}

			// int.MaxValue means the object has not shown a page since the last UpdateData; it
			// never equals a real page index.
			return int.MaxValue;
		}
		
		/// <summary>
		/// Gets a subset of objects of the provided data..
		/// </summary>
		/// <returns>A subset of objects for the current page.</returns>
		/// <param name="index">Index of the page to return content for.</param>
		new public IEnumerable<Type> GetSubset(int index)
		{
			return _pagedList.GetPageSubset(index);
		}
		
		/// <summary>
		/// 	Set the current page to the one with the data that satisfies the FindData method.
		/// </summary>
		/// <returns>
		///     The subset of objects that satisify the FindData method.
		/// </returns>
		/// <param name='find'>
		///     Find the first piece of data in the list to whers its the first in the subset.
		/// </param>
		public Type JumpToItem(FindData find)
		{
			var retVal = default(Type);

			// Get the position of the object

			var counter = 0;
			// When nothing matches, counter ends at the item count, so the jump targets the page
			// just past the last item and default(Type) is returned.
			foreach (var data in _pagedList) {

				// Look for the data
				if (find(data)) {

					retVal = data;
					break;
				}
				++counter;
			}

			// Go to the correct page
			int page = counter / _pagedList.ItemsPerPage;
			this.JumpToPage(page);

			// If found then return it
			return retVal;
		}
		

		public void JumpToNextPage()
		{
			JumpToPage(CurrentPageIndex + 1);
		}
		
		/// <summary>
		/// Displays the provided page.
		/// </summary>
		/// <param name="index">The index of the page.</param>
		public void JumpToPage (int index)
		{
			_pagedList.SelectPage(index);

			if (OnJumpedToPageInvoker != null) {
				OnJumpedToPageInvoker(this, EventArgs.Empty);
			}

			Debug.Log(index);
			// Both events fire on a jump: OnJumpedToPage first, then OnSubsetChanged.
			DispatchChangeEvent ();
		}

		
		/// <summary>
		/// Skips to the previous page directly.
		/// </summary>
		public void JumpToPrevPage()
		{
			JumpToPage(CurrentPageIndex - 1);
		}
		
		/// <summary>
		/// Displays the next page.
		/// </summary>
		public void NextPage ()
		{
			_pagedList.NextPage();
			DispatchChangeEvent();
		}
		
		/// <summary>
		/// Displays the previous page.
		/// </summary>
		public void PreviousPage ()
		{
			_pagedList.PreviousPage();
			DispatchChangeEvent();
		}
		
		/// <summary>
		/// Repositioning the tables used to display the page content.
		/// </summary>
		public void RepositionTables ()
		{
			foreach (GameObject parent in _pages.Keys) {
				parent.GetComponent<UITable>().Reposition();
			}
		}
		
		/// <summary>
		/// Setting the data source for the list.
		/// </summary>
		/// <param name="IEnumerable">Enumerable data source for the list.</param>
		public void UpdateData (IEnumerable<Type> data)
		{
			_pagedList = new PagedList<Type> (_config.ItemsPerPage, data);
			_pagedList.isEndlessList = false;
			// Forgetting the shown indices forces every page to refresh on its next
			// UpdatePageContent, even if it shows the same index.
			_currentPages = new Dictionary<GameObject, int> ();
			DispatchChangeEvent();
		}
		
		/// <summary>
		/// Updates the model of a page.
		/// </summary>
		/// <param name="GameObject">The GameObject with the model.</param>
		/// <param name="int">The index of the page of the page to update.</param>
		public void UpdatePageContent(GameObject go, int index)
		{
			// There are no pages.
			if(PageCount == 0) {
				index = 0;
			} else {
				// The index is a negative number
				if (index < 0) {
					index = PageCount - Math.Abs(index) % PageCount;
				}
				
				// The index is a number larger then available pages
				if (index > PageCount - 1 && PageCount != 0) {
					index = index % PageCount;
				}				
			}

			// Check to not update the same model too many times
			if (_currentPages.ContainsKey(go) && _currentPages[go] ==  index) {
				return;
			}
			_currentPages[go] = index;
			
			// If page obejcts are not already craeted
			if (!_pages.ContainsKey(go)) {
				AddPageContent(go);
			}
			
			// Update the model of the page with data
			var data = _pagedList.GetPageSubset(index).ToArray();
			
			// Slots beyond the available data are reset rather than left showing earlier items,
			// for example on a short last page.
			for (int i = 0; i < _pages[go].Length; ++i) {
				if (i < data.Count()) {
					if (UpdateDelegate != null) {
						UpdateDelegate(_pages[go][i], data[i], i);
					}
				} else if (ResetDelegate != null) {
					ResetDelegate(_pages[go][i], i);
				}
			}
			
			// Update the GUI
			go.GetComponent<UITable>().repositionNow = true;
		}
	
		private void DispatchChangeEvent()
		{
			if (OnSubsetChangedInvoker != null) {
				OnSubsetChangedInvoker(this, EventArgs.Empty);
			}
		}
	}
}
