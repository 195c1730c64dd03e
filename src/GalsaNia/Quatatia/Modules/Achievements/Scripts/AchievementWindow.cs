/*
 * Lists the user's achievements in a swipe list, taking the data from the achievement manager at
 * Init. Two views are offered: completed achievements, newest first, and incomplete ones reduced
 * to one per template name and sorted by progress. The swipe list provider binds each card's view
 * model through UpdateAchievement and clears it through ResetCard. LateInit then jumps to the
 * achievement named by the window action, or to the first page. A progress bar shows the share of
 * finished achievements.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.ViewModels;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Achievements.ViewModels;
using GalsaNia.Quatatia.Modules.Statistics.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Achievements.Scripts
{
    /// <summary>
    /// Window that lists the achievements of the user.
    /// </summary>
    public class AchievementWindow : BaseWindow<AchievementWindowAction>
    {
        private ILocalization _loca;
        private IAchievementManager _manager;

        private IEnumerable<IUserAchievement> _userAchievements;
    
        public SwipeListConfig SwipeListConfig;
        private SwipeListContentProvider<UserAchievementViewModel, IUserAchievement> _pageContentProvider;

        public UILabel Title;
        public UIToggle StartCategory;
        public ProgressBarWithText FinishedProgress;

        /// <summary>
        /// Set in ShowAchievement; FindData compares against _windowAction.Achievement directly,
        /// which is the same achievement on the LateInit path.
        /// </summary>
        private int _findId;

        public override void OnAwake()
        {
            base.OnAwake();
            // Created once; its delegates put a data item into a card's view model or clear it.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<UserAchievementViewModel, IUserAchievement>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateAchievement,
                    ResetDelegate = ResetCard
                };
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _manager = _serviceLocator.GetService<IAchievementManager>();
            _loca = _serviceLocator.GetService<ILocalization>();
        }

        protected override void Init()
        {
            base.Init();

            // The manager returns null before its user achievements have loaded, so an empty
            // sequence keeps filtering and counting working.
            _userAchievements = _manager.GetUserAchievements() ?? Enumerable.Empty<IUserAchievement>();

            // The incomplete view is the starting one, and the StartCategory toggle is switched on
            // to match it.
            ShowIncompleted();
            StartCategory.value = true;

            RefreshProgress();
        }
        protected override void LateInit()
        {
            base.LateInit();
            if (_windowAction != null && _windowAction.Achievement != null)
            {
                StartCoroutine(ShowAchievement(_windowAction.Achievement));
            }
            else
            {
                StartCoroutine(ShowPage(0));
            }
        }

        /// <summary>
        /// The jump is deferred to the end of the frame, after Init has filled the list.
        /// </summary>
        private IEnumerator ShowPage(int pageNum)
        {
            yield return new WaitForEndOfFrame();
            _pageContentProvider.JumpToPage(pageNum);
        }

        private IEnumerator ShowAchievement(IUserAchievement achievement)
        {
            _findId = achievement.Id;
            yield return new WaitForEndOfFrame();
            _pageContentProvider.JumpToItem(FindData);
        }

        /// <summary>
        /// Predicate for JumpToItem; it reads _windowAction, so it is only valid when a window
        /// action with an achievement was given.
        /// </summary>
        public bool FindData(IUserAchievement data)
        {
            return data.Id == _windowAction.Achievement.Id;
        }
   

        public void ShowStatistics()
        {
            _bus.Publish(new Navigate(this, typeof (StatisticsWindow), NavigateAction.Show, WindowMode.FullyModal));
        }

        /// <summary>
        /// Only finished achievements, ordered by Finished timestamp, latest first.
        /// </summary>
        public void ShowCompleted()
        {
            var filtered = _userAchievements.Where(a => a.IsFinished());

            filtered = filtered.OrderByDescending(ach => ach.Finished);
            _pageContentProvider.UpdateData(filtered);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
            Title.text = _loca.GetString("achievements_window_title_finished");
        }

        /// <summary>
        /// Keeps one unfinished achievement per template name, the one with the lowest Quality.
        /// Example: open "builder" achievements of quality 2 and 1 leave only quality 1. The result
        /// is sorted by task progress percent, highest first.
        /// </summary>
        public void ShowIncompleted()
        {
            var filtered = _userAchievements.Where(a => !a.IsFinished());
            var fil = new List<IUserAchievement>();
            foreach(var user in filtered)
            {
                bool wasTaken = false;
                foreach(var alredyAdded in fil)
                {
                    if(alredyAdded.Template.Name == user.Template.Name)
                    {
                        if (user.Template.Quality < alredyAdded.Template.Quality)
                        {
                            // The list is modified inside its own foreach, which is only allowed
                            // because the loop is left right after via break.
                            fil.Remove(alredyAdded);
                            fil.Add(user);
                        }
                        wasTaken = true;
                        break;
                    }
                }
                if (!wasTaken)
                    fil.Add(user);
            }
            fil = fil.OrderByDescending(ach => ach.Task.ProgressPercent).ToList();
            _pageContentProvider.UpdateData(fil);

            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
            Title.text = _loca.GetString("achievements_window_title_unfinished");
        }


        /// <summary>
        /// Reads the view model bound to the clicked card and runs its task's action when the
        /// achievement has a task.
        /// </summary>
        public void OnAchievementTaskClicked(GameObject go)
        {
            var binder = (Binder)go.GetComponent(typeof(Binder));
            var vm = binder.GetViewModel();
            var achievementViewModel = vm as UserAchievementViewModel;
            if (achievementViewModel.Achievement.Task != null)
            {
                achievementViewModel.Achievement.Task.DoAction();
            }
        }

        private void RefreshProgress()
        {
            if (FinishedProgress != null)
            {
                // Counts are floats so the division is not integer division; e.g. 3 of 12 gives
                // 0.25. With no achievements, 0f/0f yields NaN.
                float progressNow = _userAchievements.Where(a => a.IsFinished()).Count();
                float target = _userAchievements.Count();

                FinishedProgress.Progress = progressNow/target;
                FinishedProgress.ProgressLabel = _loca.GetString("user_achievement_view_model_progress", "progressTmp",
                    "" + progressNow, "targetTmp", "" + target);
            }
        }

        #region item provider

        /// <summary>
        /// Swipe list update delegate; assigning Achievement makes the card refresh itself.
        /// </summary>
        private void UpdateAchievement(UserAchievementViewModel vm, IUserAchievement data, int index)
        {
            vm.Achievement = data;
        }

        /// <summary>
        /// Reset delegate; a null achievement switches the card to its empty state.
        /// </summary>
        private void ResetCard(UserAchievementViewModel vm, int index)
        {
            vm.Achievement = null;
        }

        #endregion
    }
}
