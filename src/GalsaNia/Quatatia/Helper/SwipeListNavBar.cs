using UnityEngine;
using GalsaNia.Core.Utils;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Scripts.Layout;

namespace GalsaNia.Quatatia.Helper 
{
	/// <summary>
	/// An implementation of SwipeListNavBar.
	/// </summary>
	public class SwipeListNavBar : MonoBehaviour
	{		
		/// <summary>
		/// Prefab to a point representation in the navbar. For example a clickable covered circle.
		/// </summary>
		public GameObject NavPointPrefab;

		/// <summary>
		/// A reference to an already activated / deactivated GameObject that should change state based on amount of pages in its list.
		/// This is useful if the navigation bar has more then just navigation circles. For example a background.
		/// If the variable is not set then SwipeListNavBar will set the variable to its parent.
		/// </summary>
		public GameObject NavBarToDisable;
		
		/// <summary>
		/// If true the navigation bar is not disabled when the list has less than two pages.
		/// </summary>
		public bool DontDisable = false;

		/// <summary>
		/// The toggle group that the naviagtion circles will be attached to. This prevents the circles from being controlled by other objects.
		/// </summary>
		public int ToggleGroup = 10;

		private ISwipeListContentProvider _list;
		
		private UIGrid _navBar;

		private LayoutGroup _layoutGroup;
		
		private List<UIToggle> _navPoints;

		/// <summary>
		/// The list content provider that the navigation bar is bound to.
		/// </summary>
		public ISwipeListContentProvider List {
			get { 
				return _list;
			}
			set {
				_list = value;
			}
		}
	
		private void Awake ()
		{
			_navBar = GetComponent<UIGrid>();
			_layoutGroup = GetComponent<LayoutGroup>();

			if (_navBar != null) {
				_navBar.repositionNow = true;
			}
			if(_layoutGroup != null) {
				_layoutGroup.repositionNow = true;
			}
		}
		
		private void LateUpdate ()
		{
			if (gameObject.activeInHierarchy) {
				// Reasserted every frame because the page can change through swipes that never
				// pass through the nav points.
				if (_navPoints != null && _navPoints.Count > List.CurrentPageIndex && List.CurrentPageIndex >= 0) {
					_navPoints[List.CurrentPageIndex].value = true;
				}
			}
		}

		/// <summary>
		/// Updates the navigation points of the nav bar. This method needs to be called when the content of the list is changed.
		/// </summary>
		public void UpdateNavBar ()
		{
			if (!DontDisable) {
				if (NavBarToDisable == null) {
					// Requires this object to have a parent when no target is assigned and
					// disabling is allowed.
					NavBarToDisable = this.transform.parent.gameObject;

					GalsaNia.Core.Utils.Logger.Log("[NavBar] Add the navBar gameObject");
				}

				// With fewer than two pages the whole bar is hidden and no points are rebuilt, so
				// old points stay until a later call.
				if (List.PageCount < 2) {
					NavBarToDisable.gameObject.SetActive(false);
					return;
				} else {
					if (!NavBarToDisable.gameObject.activeSelf) {
						NavBarToDisable.gameObject.SetActive(true);
					}
				}
			}


			// Create a collection if there are not existing points.
			if (_navPoints == null) {
				_navPoints = new List<UIToggle>();
			}
			// Remove previos points
			else if (_navPoints.Count > 0) {
				foreach (var point in _navPoints) {
					// The handler is unsubscribed before destroying so a destroyed point can no
					// longer trigger page jumps.
					UIEventListener.Get(point.gameObject).onClick -= OnNavButtonClicked;
					NGUITools.Destroy(point.gameObject);
				}
				_navPoints = new List<UIToggle>();
			}
			
			// Create the new points.
			for (int i = 0; i < List.PageCount; i++) {
				var NavPointGO = NGUITools.AddChild(gameObject, NavPointPrefab);
				NavPointGO.GetComponent<UIToggle>().group = ToggleGroup;
				UIEventListener.Get(NavPointGO).onClick += OnNavButtonClicked;
				
				_navPoints.Add(NavPointGO.GetComponent<UIToggle>());
			}
			
			// The first point should be toggled on. Create a point if there are not any to
			// make sure that there always will exist one.
			if (_navPoints.Count > 0) {
				_navPoints[0].GetComponent<UIToggle>().value = true;
			} else {
				// The extra point has no click handler, so it is only shown and never jumps.
				var NavPointGO = NGUITools.AddChild(gameObject, NavPointPrefab);
				NavPointGO.GetComponent<UIToggle>().group = ToggleGroup;
				_navPoints.Add(NavPointGO.GetComponent<UIToggle>());

				_navPoints.First().value = true;
			}


			if (_navBar != null) {
				_navBar.repositionNow = true;
			}
			if(_layoutGroup != null) {
				_layoutGroup.repositionNow = true;
			}

			if (GetComponent<LayoutGroup>() != null) {
					GetComponent<LayoutGroup>().Reposition();
			}
		}
		
		// The action that should be taken when a navigation point is clicked.
		private void OnNavButtonClicked(GameObject go)
		{
			if (gameObject.activeInHierarchy) {
				// The index of the clicked toggle in _navPoints is the page index, since points
				// are created in page order.
				List.JumpToPage(_navPoints.IndexOf(go.GetComponent<UIToggle>()));
			}
		}
	}
}
