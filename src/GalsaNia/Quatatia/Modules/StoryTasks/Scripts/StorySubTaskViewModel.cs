/*
 * Renders one user story sub task: its text, progress, check mark, optional border and an icon.
 * Assigning SubTask triggers Refresh, which reads everything from the sub task's evaluator; when
 * the evaluator has an icon provider, SetIcon shows either a card image or a named sprite and
 * hides the other displays.
 */
using GalsaNia.Quatatia.Modules.Tasks;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts {
    public class StorySubTaskViewModel : ViewModelBehavior {
        /// <summary>
        /// Sub task description text.
        /// </summary>
        public UILabel Text;

        /// <summary>
        /// Sub task progress text.
        /// </summary>
        public UILabel Progress;

        /// <summary>
        /// Game object checkmark.
        /// </summary>
        public GameObject Check;

        public UISprite Border;
        public UISprite TaskIcon;
        public CardImage TaskSprite;
        public CardImage TaskAnimalCloseupSprite;
        private VOUserStorySubTask _subTask;

        /// <summary>
        /// If the view model changes, we cann refresh the content of the elements.
        /// </summary>
        private void Refresh() {
            if (SubTask == null) {
                return;
            }
            Text.text = TaskUtils.GetTaskText(SubTask.StorySubTask.Name, SubTask.TaskEvaluator);
            // A finished sub task shows the target over itself, e.g. 5/5, instead of the
            // evaluator's own progress text.
            Progress.text = SubTask.IsFinished() ? SubTask.TaskEvaluator.Target + "/" + SubTask.TaskEvaluator.Target : SubTask.TaskEvaluator.ProgressText;
            Check.SetActive(SubTask.IsFinished());
            // Border and the animal close-up sprite are optional references and are null-checked;
            // Text, Progress, Check, TaskIcon and TaskSprite must be assigned.
            if (Border != null)
                Border.gameObject.SetActive(SubTask.TaskEvaluator == null ? false : true);
            if (SubTask.TaskEvaluator.IconProvider != null)
            {
                SetIcon();
            }
        }

        /// <summary>
        /// Leaves one icon display active: the close-up sprite for animal or baby cards, the plain
        /// card sprite for other cards, or TaskIcon with the provider's sprite name when there is
        /// no card.
        /// </summary>
        private void SetIcon()
        {
            var card = SubTask.TaskEvaluator.IconProvider.GetTaskCard();
            
            if (card != null)
            {
                if (TaskAnimalCloseupSprite != null)
                    TaskAnimalCloseupSprite.gameObject.SetActive(false);
                TaskSprite.gameObject.SetActive(false);
                TaskIcon.gameObject.SetActive(false);
                // Without a close-up sprite assigned, animal and baby cards fall through to
                // TaskSprite.
                if (TaskAnimalCloseupSprite != null && (card.type == Cards.CardType.Animal || card.type == Cards.CardType.Baby))
                {
                    TaskAnimalCloseupSprite.UseCloseup = true;
                    TaskAnimalCloseupSprite.Card = card;
                    TaskAnimalCloseupSprite.gameObject.SetActive(true);
                    return;
                }
                TaskSprite.UseCloseup = true;
                TaskSprite.Card = card;
                TaskSprite.gameObject.SetActive(true);
            }
            else
            {
                TaskIcon.spriteName = SubTask.TaskEvaluator.IconProvider.GetIconName();
                TaskIcon.gameObject.SetActive(true);
                TaskSprite.gameObject.SetActive(false);
                if (TaskAnimalCloseupSprite != null)
                    TaskAnimalCloseupSprite.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Gets or sets the sub task which content is rendered by the view.
        /// </summary>
        public VOUserStorySubTask SubTask {
            get { return _subTask; }
            // Setting null leaves the previous content on screen, since Refresh returns early.
            set { _subTask = value; Refresh(); }
        }
    }
}
