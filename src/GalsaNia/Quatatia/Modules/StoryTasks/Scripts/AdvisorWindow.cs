using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.SystemLog.Scripts;
using GalsaNia.Quatatia.Modules.Tips.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts {
    public class AdvisorWindow : BaseWindow {
        /// <summary>
        /// The story task detail.
        /// </summary>
        public StoryTaskViewModel StoryTaskDetail;
        //Prefab of a Quest-Row
        public GameObject Prefab;
        //Grid used for Prefab-placement
        public GameObject Grid;
        //Left ScrollView
        public UIScrollView ScrollView;
        //Right ScrollView
        public UIPanel ScrollPanel;
        //Arrows for left ScrollView
        public UISprite GratientSpriteUpper;
        public UISprite GratientSpriteLower;
        //Center to Child for Left ScrollView
        UICenterOnChild centerOnChild;
        //ScrollBar to manager ScrollViews
        public UIScrollBar Scrollbar;
        /// <summary>
        /// The story task manager.
        /// </summary>
        private IStoryTaskManager _manager;
        /// <summary>
        /// The items in content line up one-to-one with the tasks returned by the manager.
        /// </summary>
        private IEnumerable<StoryTaskInfo> _unlockedTasks;
        List<GameObject> content;
        /// <summary>
        /// content is created only once, on the first refresh, so ClearContent can then reuse it.
        /// </summary>
        bool init = true;
        public UIButton NextPageButton;
        public UIButton PrevPageButton;

        public AdvisorWindow() {
        }

        /// <summary>
        /// Select a task.
        /// </summary>
        /// <param name="task">the story task to select</param>
        public void SelectTask(StoryTaskInfo task) {
            StartCoroutine(DelayedSelectTask(task));
        }

        public void ShowSystemLog() {
            _bus.Publish<Navigate>(new Navigate(this, typeof(SystemLogWindow), NavigateAction.Show, WindowMode.FullyModal));
        }

        public void ShowTips() {
            _bus.Publish(new Navigate(this, typeof(TipWindow), NavigateAction.Show, WindowMode.FullyModal));
        }

        /// <summary>
        /// Init after start
        /// </summary>
        protected override void Init() {
            base.Init();

            centerOnChild = Grid.GetComponent<UICenterOnChild>();
            RefreshTasks();
        }

        /// <summary>
        /// OnEnable
        /// </summary>
        protected override void OnEnable() {
            base.OnEnable();

            // Paired with the removal in OnDisable, so re-enabling does not add duplicate
            // listeners.
            EventDelegate.Add(Scrollbar.onChange, OnScroll);
        }
        /// <summary>
        /// Register Services
        /// </summary>
        protected override void registerServices() {
            base.registerServices();
            _manager = _serviceLocator.GetService<IStoryTaskManager>();
        }

        /// <summary>
        /// Clear content
        /// </summary>
        private void ClearContent() {
            if (content != null) {
                for (int i = 0; i < content.Count; i++) {
                    Destroy(content[i]);
                }

                content.Clear();
                // The grid reflows after its rows are destroyed.
                Grid.GetComponent<UIGrid>().repositionNow = true;
            }
        }

        /// <summary>
        /// Waits until scrollview has been repositioned - repositions scrollview again to be sure
        /// </summary>
        /// <returns></returns>
        IEnumerator DelayedResetScrollView() {
            ScrollView.ResetPosition();
            for (var i = 0; i < 2; i++) {
                yield return new WaitForEndOfFrame();
            }

            ScrollView.UpdateScrollbars();
        }

        /// <summary>
        /// Selects a task and waits until ready to show text in teh right
        /// </summary>
        /// <param name="task">Task to select.</param>
        /// <returns></returns>
        IEnumerator DelayedSelectTask(StoryTaskInfo task) {
            // Waits six frames so the detail view and grid have settled before the text is shown.
            for (var i = 0; i < 6; i++) {
                yield return new WaitForEndOfFrame();
            }

            StoryTaskDetail.StoryTask = task;
            if (!task.Read) {
                // Notifies the server only once, and the local flag prevents repeated calls.
                _manager.StoryTaskRead(task.Task.Id);
                task.Read = true;
            }

            if (ScrollView != null) {
                StartCoroutine(DelayedResetScrollView());
            }
        }


        /// <summary>
        /// Clear content, remove event listeners
        /// </summary>
        private void OnDisable() {
            // Rows are destroyed on disable, so the list is rebuilt on every refresh.
            ClearContent();
            EventDelegate.Remove(Scrollbar.onChange, OnScroll);
        }

        /// <summary>
        /// Callback when Scrollview moved, determines if arrows are shown
        /// </summary>
        private void OnScroll() {
            // Arrows are shown only when there are more than 6 rows. The lower one hides near the
            // bottom (above 0.95) and the upper one near the top (below 0.1).
            GratientSpriteLower.gameObject.SetActive(!(Scrollbar.value > 0.95f) && content.Count > 6);
            GratientSpriteUpper.gameObject.SetActive(!(Scrollbar.value < 0.1f) && content.Count > 6);
        }

        /// <summary>
        /// Creates list of Quests that are replaced in left ScrollView, chooses one for right ScrollView
        /// </summary>
        void RefreshTasks() {
            if (init) {
                content = new List<GameObject>();
                init = false;
            }
            ClearContent();
            _unlockedTasks = _manager.GetUnlockedTasks();

            var unlockedTasks = _unlockedTasks as IList<StoryTaskInfo> ?? _unlockedTasks.ToList();

            foreach (StoryTaskInfo task in unlockedTasks) {
                // Rows start inactive and unparented. SetScrollView attaches them to the grid a
                // few frames later.
                GameObject row = Instantiate(Prefab) as GameObject;
                content.Add(row);
                row.GetComponent<StoryTaskSelectionViewModel>().SetData(task, this);
                row.SetActive(false);
            }

            // The last task is the default selection.
            if (unlockedTasks.Count > 0) {
                StoryTaskDetail.StoryTask = unlockedTasks.Last();
                content.Last().GetComponent<StoryTaskSelectionViewModel>().Selected = true;
            }

            Grid.gameObject.GetComponent<UIGrid>().repositionNow = true;
            StartCoroutine(SetScrollView());
        }

        /// <summary>
        /// After frames the Task-objects are put in grid for placement.
        /// Also sets Scrollbar accordingly
        /// </summary>
        /// <returns></returns>
        IEnumerator SetScrollView() {
            for (int f = 0; f < 3; f++) {
                yield return new WaitForEndOfFrame();
            }

            UIScrollView rightScrollView = ScrollPanel.gameObject.GetComponent<UIScrollView>();

            for (int i = 0; i < content.Count; i++) {
                content[i].transform.SetParent(Grid.transform);
                // Moves each row up 40 units after parenting.
                content[i].transform.localPosition += new Vector3(0, 40, 0);
                content[i].transform.localScale = new Vector3(1, 1, 1);
                content[i].SetActive(true);
            }

            Grid.gameObject.GetComponent<UIGrid>().repositionNow = true;

            for (int i = 0; i < 3; i++) {
                yield return new WaitForEndOfFrame();
            }

            // Scrolling is enabled only past 6 rows. The scroll offset is -5 per row, so 10 rows
            // gives -50.
            if (content.Count > 6) {
                rightScrollView.enabled = true;
                Scrollbar.value = 1;
                rightScrollView.Scroll(-5 * content.Count);
                rightScrollView.UpdateScrollbars();
                centerOnChild.Recenter();
            } else {
                rightScrollView.enabled = false;
            }
        }
    }
}
