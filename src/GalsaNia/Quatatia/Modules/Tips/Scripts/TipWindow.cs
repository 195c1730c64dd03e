/*
 * Window that lists the tips supplied by ITipManager and shows one at a time. Init zeroes the
 * scrollbar and calls RefreshTips. On its first run, RefreshTips records the scroll panel's
 * starting position and clip offset; on later runs it restores them. It then destroys old entries
 * and creates one prefab entry per tip under Grid. Next it shows the first tip, selects its entry,
 * repositions the grid and recenters it. RefreshTips relies on _manager and centerOnChild, both
 * set in registerServices. OnEnable and OnDisable add and remove the scrollbar listener. OnDisable
 * also resets the scroll position. SetTip fills the title and text with localized strings.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.StoryTasks.Scripts;
using GalsaNia.Quatatia.Modules.SystemLog.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Tips.Scripts
{
	public class TipWindow : BaseWindow
	{
		public GameObject Prefab;
		public UIScrollBar Scrollbar;
		public GameObject Grid;
		public UIScrollView TipScrollView;
		public UILabel TipText;
		public UILabel TipTitle;
		public UIPanel ScrollPanel;
		public UIButton NextPageButton;
		public UIButton PrevPageButton;
		public Transform GratientSpriteLower;
		public Transform GratientSpriteUpper;
         
        private Vector3 initScrollViewPos;
        private Vector2 initScrollviewOffset;

        private UICenterOnChild centerOnChild;

		private ITip _current;

        private ITipManager _manager;

        private List<GameObject> content;

        /// <summary>
        /// True until the first RefreshTips run, which captures the panel's initial layout.
        /// </summary>
        private bool init = true; 

		public TipWindow()
		{
		}

		public void ShowAdvisor()
		{
			_bus.Publish(new Navigate(this,typeof(AdvisorWindow)));
		}

		public void ShowSystemLog()
		{
			_bus.Publish(new Navigate(this,typeof(SystemLogWindow)));
		}

		protected override void Init()
		{
			Scrollbar.value = 0;
			base.Init();
			RefreshTips();
		}

		void OnDisable()
		{
			// Resetting the scroll here means a reopened window starts at the top.
			Scrollbar.value = 0;
			TipScrollView.ResetPosition();
			EventDelegate.Remove(Scrollbar.onChange, OnScroll);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			EventDelegate.Add(Scrollbar.onChange, OnScroll);
		}

		protected override void registerServices()
		{
			base.registerServices();
			_manager = _serviceLocator.GetService<ITipManager>();
			centerOnChild = Grid.GetComponent<UICenterOnChild>();
		}

		void RefreshTips()
		{
			if (init)
			{
				init = false;
				content = new List<GameObject>();
				initScrollViewPos = ScrollPanel.transform.localPosition;
				initScrollviewOffset = ScrollPanel.clipOffset;
			}
			else
			{
				// Putting the panel back at its recorded state undoes any scrolling from the
				// earlier view.
				ScrollPanel.transform.localPosition = initScrollViewPos;
				ScrollPanel.clipOffset = initScrollviewOffset;
			}
		
			ClearContent();
            Scrollbar.value = 0;
			// If Load added no tips, GetTips returns null and the foreach below throws.
			var tips = _manager.GetTips();

			foreach (var tip in tips)
			{
				var instance = Instantiate(Prefab) as GameObject;
				content.Add(instance);
				instance.GetComponent<TipSelectionViewModel>().SetData(tip, this);
				instance.transform.SetParent(Grid.transform);
                // SetParent keeps the world transform, so the local scale is set back to 1 under
                // the grid.
                instance.transform.localScale = new Vector3(1, 1, 1);
			}
			// First() throws when the tip list is empty; content lines up with the tips, so its
			// first entry belongs to the tip shown.
			SetTip(_manager.GetTips().First());
			content.First().GetComponent<TipSelectionViewModel>().Select(true);
			Grid.gameObject.GetComponent<UIGrid>().Reposition();
			centerOnChild.Recenter();
		}

		void ClearContent()
		{
			if (content != null)
			{
				for (int i = 0;i<content.Count;i++)
				{
                    Destroy(content[i]);
				}
				content.Clear();
				// Asks the grid to lay out again once the old entries are gone.
				Grid.GetComponent<UIGrid>().repositionNow = true;
			}

		}

		public void SetTip(ITip tip)
		{
			_current = tip;
			TipText.text = Loca.Get(_current.GetContent());
			TipTitle.text = Loca.Get(_current.GetName());
		}

		private void OnScroll()
		{
			// Example: 0.99 hides the lower gradient, 0.01 hides the upper one, and 0.5 shows
			// both.
			GratientSpriteLower.gameObject.SetActive(!(Scrollbar.value > 0.98f));
			GratientSpriteUpper.gameObject.SetActive(!(Scrollbar.value < 0.02f));
		}

	}
}
