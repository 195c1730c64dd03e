/*
 * Paged window over the system log. Init subscribes to SystemNotificationsReceivedMessage and then
 * requests the first page. When the message arrives, the window reads the cached entries from
 * ILogManager, fills a fixed pool of MaxRows rows, and updates the pager label and buttons.
 * NextPage and PrevPage only move _currentPage and request again, so the display changes when the
 * reply arrives. Two further methods open the tips and advisor windows.
 */
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Core.Messages;

using GalsaNia.Quatatia.Modules.SystemLog.Messages;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.SystemLog.Scripts
{
    class SystemLogWindow : BaseWindow
    {
        public UILabel PagerLabel;
        public UIButton PrevButton;
        public UIButton NextButton;
        public UITable EntryList;
        public UIScrollView ScrollView;

        public UnityEngine.GameObject EntryPrefab;

        /// <summary>
        /// Rows per page; also the size of the row pool and the count requested from the server.
        /// </summary>
        public int MaxRows;

        /// <summary>
        /// Zero-based; the label shows it plus one.
        /// </summary>
        private int _currentPage;
        private int _maxPage;

        public SystemLogWindow()
        {
        }

        protected override void Init()
        {
            base.Init();

            // Subscribing first ensures the reply to RefreshLog's request has a handler.
            this.AddSubscribtionForCleanup(this._bus.Subscribe<SystemNotificationsReceivedMessage>(this.OnNotificationsReceived));

            this.RefreshLog();
        }

        protected override void DeInit()
        {
            base.DeInit();
        }

        protected override void registerServices()
        {
            base.registerServices();
            this._logManager = this._serviceLocator.GetService<ILogManager>(); 
        }

        private ILogManager _logManager;
        private LogEntryViewModel[] _entryViewModels;

        private void RefreshLog()
        {
            // The offset is page times rows: page 2 with MaxRows 10 asks for 10 entries from
            // offset 20.
            this._logManager.RetrieveNotifications(MaxRows, _currentPage * MaxRows); 
        }

        void OnNotificationsReceived(SystemNotificationsReceivedMessage message)
        {
            var entries = _logManager.GetEntries(MaxRows, _currentPage * MaxRows);

            this.CreateEntries(entries);
        }

        void CreateEntries(System.Collections.Generic.IEnumerable<ILogEntry> entries)
        { 
            // Rows are instantiated from EntryPrefab under EntryList on the first reply only and
            // reused afterwards.
            if (this._entryViewModels == null)
            {
                this._entryViewModels = new LogEntryViewModel[MaxRows];

                for (int i = 0; i < MaxRows; i++)
                {
                    var entryGo = NGUITools.AddChild(this.EntryList.gameObject, this.EntryPrefab);
                    this._entryViewModels[i] = entryGo.GetComponent<LogEntryViewModel>();
                }
            }
            // Entries beyond MaxRows are ignored. Rows with no entry get null, which hides them.
            int entryCount = entries.Count();
            var entryArr = entries.ToArray(); 
             
            for (int i = 0; i < MaxRows; i++)
            {
                if (i < entryCount)
                {
                    this._entryViewModels[i].Data = entryArr[i];
                }
                else
                {
                    this._entryViewModels[i].Data = null;
                }
            }

            // Example: Total 25 with MaxRows 10 gives the ceiling of 2.5, which is 3 pages; Total
            // 0 still gives 1 page.
            this._maxPage = (int)System.Math.Max(System.Math.Ceiling((double)this._logManager.TotalMessages / (double)this.MaxRows), 1);

            this.PagerLabel.text = (_currentPage + 1) + "/" + _maxPage;

            // Next is disabled on the last page and Prev on the first, matching the guards in
            // NextPage and PrevPage.
            if ((_currentPage + 1) >= _maxPage)
            {  
                this.NextButton.isEnabled = false;
            }
            else
            {  
                this.NextButton.isEnabled = true;
            }

            if (_currentPage <= 0)
            {  
                this.PrevButton.isEnabled = false;
            }
            else
            {  
                this.PrevButton.isEnabled = true;
            }
            // Re-lays out the table and scrolls back to the start after rows were shown or hidden.
            this.EntryList.repositionNow = true;
            this.ScrollView.ResetPosition();
        }

        public void NextPage()
        {
            // _maxPage comes from the last reply; while it is still 0 before the first reply, this
            // blocks paging forward.
            if (this._currentPage < this._maxPage - 1)
            {
                this._currentPage++;
                this.RefreshLog();
            }
        }
        public void PrevPage()
        {
            if (this._currentPage > 0)
            {
                this._currentPage--;
                this.RefreshLog();
            }
        }

        public void ShowTips()
        {
            this._bus.Publish(new Navigate(this, typeof(GalsaNia.Quatatia.Modules.Tips.Scripts.TipWindow), NavigateAction.Show, WindowMode.FullyModal, null, false));
        }

        public void ShowAdvisor()
        { 
            this._bus.Publish(new Navigate(this, typeof(GalsaNia.Quatatia.Modules.StoryTasks.Scripts.AdvisorWindow), NavigateAction.Show, WindowMode.FullyModal, null, false));
        }
    }
}
