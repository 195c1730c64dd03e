/*
 * Shows one page of a PagedList in a fixed set of prefab instances under an NGUI table. UpdateData
 * creates the instances once, wraps the new data in a PagedList, subscribes to its subset-change
 * event and hands it to the optional pager. Each refresh then runs the update delegate for every
 * filled slot and the reset delegate for every empty one, and repositions the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Helper;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    public class PagedListConfig : MonoBehaviour
    {
        public int ItemsPerPage;
        public GameObject Prefab;
        public UITable Table;
        public PagerViewModel Pager;
    }

    public class PagedListProvider<Type, Comp> where Comp : Component
	{
		public delegate void ResetViewModel(Comp comp);

		public delegate void UpdateViewModel(Comp comp, Type data);

		private Comp[] _viewModels;
        private Type[] _currentPage;
		private PagedList<Type> _pagedList;
		private PagedListConfig _config;

		public UpdateViewModel UpdateDelegate;
		public ResetViewModel ResetDelegate;

		public PagedListProvider (PagedListConfig config)
		{
			_config = config;
		}

		public void UpdateData(IEnumerable<Type> data)
		{
			// Slots are created only on the first call, ItemsPerPage of them, and later calls
			// reuse them.
			if (_viewModels == null || _viewModels.Count () == 0){
				_viewModels = new Comp[_config.ItemsPerPage];
				for (int k = 0; k < _config.ItemsPerPage; k++){
					GameObject g = NGUITools.AddChild(_config.Table.gameObject, _config.Prefab);
					_viewModels[k] = g.GetComponent<Comp>();
				}
			} 

			if (_pagedList != null) {
				// The old list is unsubscribed so its page changes no longer refresh this view.
				_pagedList.OnSubsetChanged -= OnPagedListDataChanged;
			}

			_pagedList = new PagedList<Type>(_config.ItemsPerPage, data);
			_pagedList.OnSubsetChanged += OnPagedListDataChanged;
			if (_config.Pager != null) {
				_config.Pager.UpdateData(_pagedList);
			}
			refreshPage();
		}

		void OnPagedListDataChanged(object sender, System.EventArgs e){
			refreshPage();
		}

		void refreshPage() {
            _currentPage = _pagedList.Subset.ToArray();
			// E.g. with 10 slots and 4 items on the page, slots 0–3 get data and slots 4–9 are
			// reset.
			for (int i = 0; i < _viewModels.Length; ++i) {
                if (i < _currentPage.Count())
                {
					if (UpdateDelegate != null)
                        UpdateDelegate(_viewModels[i], _currentPage[i]);
				} else {
					if (ResetDelegate != null)
						ResetDelegate(_viewModels[i]);
				}	
			}
			_config.Table.repositionNow = true;
		}

	}

}
