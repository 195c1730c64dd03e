/*
 * Forwards the page buttons to a PagerViewModel and copies its page label into the UI label every
 * frame; with no view model set it does nothing.
 */
using UnityEngine;

public class PagerComponent : MonoBehaviour {
	public	UILabel Label;
	
	public PagerViewModel ListProvider;
	
		public void OnNextPage() {
		if (ListProvider != null) {
			ListProvider.OnNextPage();
		}
	}
	
	public void OnPreviousPage() {
		if (ListProvider != null) {
			ListProvider.OnPreviousPage();
		}
	}
	// Update is called once per frame
	void Update () {
		if (ListProvider != null) {
			Label.text = ListProvider.PageLabel;
		}
	}
}
