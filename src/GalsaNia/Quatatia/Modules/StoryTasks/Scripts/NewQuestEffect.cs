/*
 * Plays a jumping question-mark animation while the story task manager reports new story tasks and
 * stops it otherwise. It subscribes in Awake to four story task messages, and each of them, like
 * OnEnable, re-runs the same check; OnDisable stops the animation. Stopping also resets the local
 * scale and rotation to identity so an interrupted jump does not leave the object resized or
 * tilted.
 */
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts {
    public class NewQuestEffect : MonoBehaviour {
        public Animation NewQuestAnimation;
        /// <summary>
        /// Reference to the messag ebus service.
        /// </summary>
        private IMessageBus _bus;
        private IStoryTaskManager _storyTasks;

        void Awake() {
            _storyTasks = ServiceLocator.Instance.GetService<IStoryTaskManager>();
            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
            _bus.Subscribe<StoryTaskReceivedMessage>(OnTaskReceived);
            _bus.Subscribe<StoryTaskDoneMessage>(OnTaskDone);
            _bus.Subscribe<StoryTasksReceivedMessage>(OnTasksReceived);
            _bus.Subscribe<StoryTaskReadMessage>(OnTaskRead);
        }

        void OnEnable() {
            RefreshRead();
        }

        void OnDisable() {
            StopAnimation();
        }

        /// <summary>
        /// Refresh messages
        /// </summary>
        void RefreshRead() {
            // Bus messages still arrive while the component is disabled; this early return keeps
            // them from restarting the animation then.
            if (!enabled)
                return;

            // activeSelf is checked as well, since an inactive object can still receive bus
            // messages.
            if (gameObject.activeSelf && _storyTasks.HasNewStoryTasks()) {
                Logger.Log("[ExcludeFromTutorial] PlayAnimation", LogLevel.VERBOSE);
                NewQuestAnimation.Play("JumpingQuestionmark");
            } else {
                StopAnimation();
            }
        }

        /// <summary>
        /// Stop Animation / Set to defaults
        /// </summary>
        void StopAnimation() {
            Logger.Log("[ExcludeFromTutorial] StopAnimation", LogLevel.VERBOSE);
            NewQuestAnimation.Stop("JumpingQuestionmark");
            transform.localScale = new Vector3(1, 1, 1);
            transform.localRotation = new Quaternion();
        }

        #region MessageReceiver

        void OnTasksReceived(StoryTasksReceivedMessage message) {
            RefreshRead();
        }

        void OnTaskReceived(StoryTaskReceivedMessage message) {
            RefreshRead();
        }

        void OnTaskDone(StoryTaskDoneMessage message) {
            RefreshRead();
        }

        void OnTaskRead(StoryTaskReadMessage message) {
            RefreshRead();
        }

        #endregion
    }
}
