using UnityEngine;
using System;

namespace GalsaNia.Quatatia.Helper 
{
	/// <summary>
	/// A prefab to be used to indicate what page is displayed in a swipe list.
	/// </summary>
	public class SwipeListPager : MonoBehaviour
	{
		/// <summary>
		/// An UILable to display the page on. This should be placed on the prefab.
		/// </summary>
		public UILabel PageLabel;
		
		
		private ISwipeListContentProvider _dataProvider = null;
		
		/// <summary>
		/// Data source for the pager.
		/// </summary>
		public ISwipeListContentProvider DataProvider
		{
			get {
				return _dataProvider;
			}
			set {
				
				if (PageLabel != null && _dataProvider != null) {
					// Unsubscribes from the previous provider so a replaced provider no longer
					// updates this label.
					_dataProvider.OnSubsetChanged -= OnCurrentPageChanged;
				}
				
				
				_dataProvider = value;
				
				// Hidden when there are fewer than two pages; the new value must not be null,
				// since it is dereferenced here.
				gameObject.SetActive(_dataProvider.PageCount >= 2);

				
				if (PageLabel != null && _dataProvider != null) {
					_dataProvider.OnSubsetChanged += OnCurrentPageChanged;
				}
				
				if (PageLabel != null) {
					PageLabel.text = createPageString();
				}
				
			}
		}
		
		/// <summary>
		/// Displays the next page, if its available.
		/// </summary>
		public void NextPage() {
			if (DataProvider.CurrentPageIndex + 1 >= 0 && DataProvider.CurrentPageIndex + 1 < DataProvider.PageCount) {
				DataProvider.JumpToNextPage();
			}
		}
		
		/// <summary>
		/// Displays the previous page, if its available
		/// </summary>
		public void PrevPage() {

			if (DataProvider.CurrentPageIndex - 1 >= 0 && DataProvider.CurrentPageIndex - 1 < DataProvider.PageCount) {
				DataProvider.JumpToPrevPage();
			}
		}
			
		/// <summary>
		/// Event handler for changing page.
		/// </summary>
		private void OnCurrentPageChanged(object sender, EventArgs e)
		{
			PageLabel.text = createPageString();
		}

		/// <summary>
		/// Create the string for the page label.
		/// </summary>
		private string createPageString()
		{
			if (DataProvider.PageCount > 0) {
				// Pages are shown one-based; page index 0 of 3 reads as "1/3".
				return (DataProvider.CurrentPageIndex + 1) + "/" + DataProvider.PageCount;
			} else {
				return "0/0";
			}
		}
	}
}
