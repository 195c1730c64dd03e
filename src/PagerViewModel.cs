/*
 * Connects a paged list to pager controls. It follows the list's change event, rebuilds the page
 * label and the next/previous flags, and steps pages on request.
 */
using GalsaNia.Core.Helper;
using System;
using UnityEngine;

public class PagerViewModel : MonoBehaviour {

    public int SelectedIndex { get; set; }
	public string PageLabel{ get; set; }
	
	public bool NextPageEnabled{ get; set; }
	public bool PreviousPageEnabled{ get; set; }
	
	public UILabel Label;
	
	private IPagedList _data;
	
	public void UpdateData(IPagedList data) {
		UpdateData(data, false);
	}
	public void UpdateData(IPagedList data ,bool keepPage) {
	   // The selection is cleared while the source changes. Only with keepPage is it restored
	   // afterwards, capped at PageItemCount.
	   var selectedIndex = SelectedIndex;
		this.SelectedIndex = -1;
		
		var pageIndex = 0;
		if(keepPage){
			pageIndex = _data.SelectedPageIndex;
		}
		if(_data != null){
		// Unsubscribes from the old list so that its changes no longer refresh this pager.
		_data.OnSubsetChanged -=_data_OnSubsetChanged;
		}
		_data = data;
		_data.OnSubsetChanged += _data_OnSubsetChanged;
		_data.SelectedPageIndex = pageIndex;
		refresh();
		if(keepPage){
		 SelectedIndex = selectedIndex < _data.PageItemCount ? selectedIndex : _data.PageItemCount;
		}
	}
	
	public void OnNextPage() {
		 // No refresh happens here; the label changes only when the list raises OnSubsetChanged.
		 if (_data.HasNextPage) {
           _data.NextPage();
        }
	}
	public void OnPreviousPage() {
		if (_data.HasPreviousPage) {
			_data.PreviousPage();
		}
	}

    void _data_OnSubsetChanged(object sender, EventArgs e)
    {
        refresh();
    }

	private void refresh(){
		PageLabel = createPageString();
		Label.text = PageLabel;
		
		NextPageEnabled = _data.HasNextPage;
		PreviousPageEnabled = _data.HasPreviousPage;
	}
	
	private string createPageString()
	 {
        if (_data.PageCount > 0)
       	 {
            // The page is shown one-based: page index 2 of 5 reads "3/5", and an empty list reads
            // "0/0".
            return (_data.SelectedPageIndex + 1) + "/" + _data.PageCount;
        }
        return "0/0";
    }
	
}
