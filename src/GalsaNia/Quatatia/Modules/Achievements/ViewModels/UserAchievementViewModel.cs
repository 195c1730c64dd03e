/*
 * Card view for one user achievement. Assigning Achievement calls Refresh, which switches between
 * the occupied and empty states. Refresh then fills the title, task text, finish date, trophy,
 * icon and progress bar. Each widget is optional and skipped when unassigned.
 */
using System;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Scripts.ViewModels;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Achievements.ViewModels
{
    public class UserAchievementViewModel : ViewModelBehavior
    {
        private IUserAchievement _achievement;

        /// <summary>
        /// Exactly one of these is active: OccupiedState when an achievement is set, EmptyState
        /// when it is null.
        /// </summary>
        public GameObject OccupiedState, EmptyState;
        public UILabel Title;
        public UILabel Task;
        public UILabel Finished;
        public UISprite Trophy;
        public UISprite Icon;
        private ILocalization _loca;
        public ProgressBarWithText Progress;

        public IUserAchievement Achievement
        {
            get
            {
                return _achievement;
            }
            set
            {
                // Refresh runs on every assignment, so _loca must be registered before a non-null
                // achievement is assigned.
                _achievement = value;
                Refresh();
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _loca = _serviceLocator.GetService<ILocalization>();
        }


        private void Refresh()
        {
            if (_achievement == null)
            {
                OccupiedState.SetActive(false);
                EmptyState.SetActive(true);
                return;
            }
            else
            {
                OccupiedState.SetActive(true);
                EmptyState.SetActive(false);
            }


            if (Title != null)
            {
                Title.text = _loca.GetString("achievement_" + _achievement.Template.Name + "_name",
                    new[] { "quality", _loca.GetString("achievement_quality_" + (int)_achievement.Template.Quality) });
            }
            if (Task != null && _achievement.Task != null)
            {
                Task.text = _loca.GetString(_achievement.Template.TaskName, new[] { "amount", "" + _achievement.Task.Target });
            }

            if (Finished != null)
            {
                if (_achievement.IsFinished())
                {
                    // The date label is only filled and shown for finished achievements; otherwise
                    // it is hidden.
                    Finished.text = _loca.GetString("user_achievement_view_model_done", new[]{"date", _achievement.Finished.Value.DateString()});
                }
                Finished.gameObject.SetActive(_achievement.IsFinished());
            }

            if (Trophy != null)
            {
                string trophySpriteName = null;

                // Trophy sprite name comes from the template quality, e.g. quality 3 gives
                // "trophy_quality_3".
                trophySpriteName = AchievementTrophyIcons.Get(_achievement.Template.Quality);
                if (trophySpriteName != null)
                {
                    Trophy.spriteName = trophySpriteName;
                    Trophy.Update();
                }
            }

            if (Icon != null)
            {
                // Icon sprite name is "icon_" plus the template name.
                Icon.spriteName = "icon_" + _achievement.Template.Name;
                Icon.Update();
            }

            if (Progress !=null)
            {
                if(! _achievement.IsFinished())
                {
                    // Shown only while unfinished; it reads Task unchecked, relying on
                    // AchievementManager giving every loaded achievement a task.
                    Progress.Progress = _achievement.Task.CurrentProgress / _achievement.Task.Target;
                    Progress.ProgressLabel = _loca.GetString("user_achievement_view_model_progress", "progressTmp",
                    _achievement.Task.CurrentProgress.FormatNumber(), "targetTmp", _achievement.Task.Target.FormatNumber());
                    Progress.gameObject.SetActive(true);
                }
                else
                {
                    Progress.gameObject.SetActive(false);
                }
            }
        }
    }
}
