/*
 * Configures a paged swipe list and passes its data source to the nav bar, the content wrapper and
 * the pager, each of which is optional. On Awake it sets columns and padding on every child table,
 * sizes the wrap content's items to one view, and sizes each child collider named PageCollider to
 * the view. The update and clear methods then share one content provider among those parts.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using Newtonsoft.Json.Linq;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Rewards;

namespace GalsaNia.Quatatia.Helper
{
	public class SwipeListConfig : MonoBehaviour {
		public int Columns;
		public int ItemsPerPage;
    	public GameObject Prefab;
		public int paddingX;
		public int paddingY;
		public SwipeListNavBar NavBar;
		public UpdatableWrapContent ContentWrapper;
		public SwipeListPager Pager;
		public bool IsHorizontalScrollView = true;
	
		void Awake () {
			UITable[] tables = this.GetComponentsInChildren<UITable>();
			foreach (UITable t in tables) {
				t.columns = Columns;
				t.padding = new Vector2 (paddingX, paddingY);
			}	
			
			UIPanel panel = this.GetComponent<UIPanel>();
			Vector2 viewSize = panel.GetViewSize();
			UpdatableWrapContent wrapContent = this.GetComponentInChildren<UpdatableWrapContent>();
			// Each item is one full page: the view width for horizontal lists and the view height
			// for vertical ones.
			wrapContent.itemSize = IsHorizontalScrollView ? (int)viewSize.x : (int)viewSize.y;
			
			BoxCollider[] colliders = this.GetComponentsInChildren<BoxCollider>();
			foreach (BoxCollider b in colliders)
			{
				if (b.gameObject.name == "PageCollider")
				{
					b.size = new Vector3(viewSize.x, viewSize.y, 0);
					// The centre is half the size with y negated, so the box runs from the
					// object's origin to the right and downward.
					b.center = new Vector3(viewSize.x / 2, - viewSize.y / 2, 0);
				}
			}
		}
	
		public void ClearDataProvider() {
			if (ContentWrapper != null && ContentWrapper.DataProvider != null) {	
				ContentWrapper.DataProvider.ClearContent();
				if(this.NavBar != null){
					NavBar.UpdateNavBar();
				}
			}
		}

        public void UpdateDataProvider(ISwipeListContentProvider data) 
		{
			if (NavBar != null) {
                NavBar.List = data;
				NavBar.UpdateNavBar();
			}

			if (ContentWrapper != null) {
                ContentWrapper.DataProvider = data;
			}
			
			if (Pager != null) {
                Pager.DataProvider = data;
			}
        }
		
		public GameObject GetCurrentVisiblePage() {
			if (ContentWrapper != null) {
				return ContentWrapper.GetCurrentVisiblePage();
			}
			else {
				return null;
			}
		}
	}
}
