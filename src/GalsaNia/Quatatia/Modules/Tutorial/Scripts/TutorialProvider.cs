/*
 * Keeps a tutorial's guidance in sync with the UI under this object. It loads the tutorial of the
 * chosen type once the tutorial manager is ready, and every progress or text change of that
 * tutorial triggers a delayed refresh. Each refresh shows or slides away the advisor widget with
 * the current step's localized headline and text. When the current step lists buttons, it locks
 * all clickable components under this object except those, and points at listed buttons with
 * pooled pointer objects. The locked components are recorded in three fields that
 * ReactivateButtons restores and clears, and it also runs on deinitialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using ILocalization = GalsaNia.Quatatia.Services.ILocalization;

namespace GalsaNia.Quatatia.Modules.Tutorial.Scripts
{
    public class TutorialProvider : ViewModelBehavior
    {
        /// <summary>
        /// Time DelayedRefresh waits before reading the tutorial state, in seconds.
        /// </summary>
        private const float RefreshDelay = 0.2f;

        public TutorialType TutorialType;

        //PointerData
        public GameObject Pointer;
        public UIWidget PointerContainer;
        public int PointerDepth;
        /// <summary>
        /// Pool of pointer instances created by GetPointer; an entry is reused whenever it is
        /// inactive, and entries are never removed.
        /// </summary>
        private List<TutorialPointer> _pointerList = new List<TutorialPointer>();

        //Advisor Widget
        public UIWidget AdvisorWidget;
        public UILabel Headline;
        public UILabel Text;
        public UISprite Bubble;
        public float AdvisorMovementDuration = 2;
        public int AdvisorBubbleWidth = 600;

        private ITutorialManager _tutorialManager;
        private ITutorial _tutorial;
        private ILocalization _loca;
        /// <summary>
        /// Controls locked by DisableAll and still to be restored; null when nothing is locked.
        /// EnableAll removes the buttons the step allows, so ShouldButtonBeEnabled reports those as
        /// enabled.
        /// </summary>
        private IEnumerable<UIButton> _disabledButtons;
        private IEnumerable<Behaviour> _disabledBehaviours;
        private IEnumerable<ExcludeFromTutorial> _excluder;

        /// <summary>
        /// True while a tutorial is loaded and not yet fulfilled; a paused tutorial still counts as
        /// active.
        /// </summary>
        public bool IsActive
        {
            get { return _tutorial != null && !_tutorial.Fulfilled; }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _tutorialManager = _serviceLocator.GetService<ITutorialManager>();
            _loca = _serviceLocator.GetService<ILocalization>();
        }

        protected override void LateInit()
        {
            base.LateInit();

            // The deinitialize and refresh subscriptions are tied to cleanup and are made in both
            // cases; the initialized subscription is only needed when tutorials are not ready yet.
            AddSubscribtionForCleanup(_bus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeApp));
            AddSubscribtionForCleanup(_bus.Subscribe<RefreshTutorialProviderMessage>(OnRefresh));

            if (!_tutorialManager.TutorialsInitialized)
            {
                AddSubscribtionForCleanup(_bus.Subscribe<TutorialsInitializedMessage>(OnTutorialsInitialized));
            }
            else
            {
                LoadTutorial();
            }
        }

        /// <summary>
        /// Detaches from the tutorial so its events no longer refresh this provider, unlocks
        /// controls, and stops pending refresh, advisor and bubble coroutines.
        /// </summary>
        private void OnDeInitializeApp(DeInitializeApplicationMessage message)
        {
            if (_tutorial != null)
            {
                _tutorial.OnProgress -= _tutorial_OnProgress;
                _tutorial.OnTextChanged -= _tutorial_OnTextChanged;
            }
            _tutorial = null;

            ReactivateButtons();
            StopAllCoroutines();
        }

        /// <summary>
        /// Same detach and unlock as OnDeInitializeApp, run when this behaviour deinitializes.
        /// </summary>
        protected override void DeInit()
        {
            base.DeInit();
            
            if (_tutorial != null)
            {
                _tutorial.OnProgress -= _tutorial_OnProgress;
                _tutorial.OnTextChanged -= _tutorial_OnTextChanged;
            }
            _tutorial = null;

            ReactivateButtons();
        }

        /// <summary>
        /// A null result is handled: the refresh then hides the advisor and locks nothing.
        /// </summary>
        private void LoadTutorial()
        {
            _tutorial = _tutorialManager.GetTutorial(TutorialType);
            if (_tutorial != null)
            {
                _tutorial.OnProgress += _tutorial_OnProgress;
                _tutorial.OnTextChanged += _tutorial_OnTextChanged;
            }
            Refresh();
        }

        private void OnTutorialsInitialized(TutorialsInitializedMessage msg)
        {
            LoadTutorial();
        }

        private void OnRefresh(RefreshTutorialProviderMessage msg)
        {
            // DelayedRefresh publishes this same message type with state "refreshFinished"; only
            // "initRefresh" triggers a refresh, so a finished refresh does not start another one
            // in an endless loop.
            if (msg.State == "initRefresh")
            {
                Refresh();
            }
        }
        
        public void Refresh()
        {
            // Unity runs coroutines only on active objects, so the delayed refresh is started only
            // while this GameObject is active.
            if (gameObject.activeSelf)
            {
                StartCoroutine(DelayedRefresh());
            }
            else
            {
                DelayedRefresh();
            }
        }

        private IEnumerator DelayedRefresh()
        {
            yield return new WaitForSeconds(RefreshDelay);

            RefreshText();

            if (AdvisorWidget != null)
            {
                TweenPosition t = AdvisorWidget.GetComponent<TweenPosition>();
                // The advisor shows only for an unfulfilled, unpaused tutorial, and it slides in
                // only when it is not already at the tween's end position.
                if (_tutorial != null && !_tutorial.Fulfilled && !_tutorial.Paused)
                {
                    AdvisorWidget.gameObject.SetActive(true);
                    if (t != null && AdvisorWidget.transform.localPosition != t.to)
                    {
                        StartCoroutine(ShowAdvisor(t));
                    }
                }
                else
                {
                    if (t != null)
                    {
                        // When the widget is not yet back at its start position, the text is
                        // hidden, the tween plays backwards and the bubble shrinks to 60 pixels
                        // with no delay, with the widget left active; when it is already there,
                        // the widget is deactivated.
                        if (AdvisorWidget.transform.localPosition != t.from)
                        {
                            Text.alpha = 0;
                            Headline.alpha = 0;

                            AdvisorWidget.GetComponent<TweenPosition>().PlayReverse();
                            StartCoroutine(ResizeTextBubble(60, 0));
                        }
                        else
                        {
                            AdvisorWidget.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        AdvisorWidget.gameObject.SetActive(false);
                    }
                }
            }

            // Every refresh first clears all pointers and locks, so the current step's button list
            // is applied from scratch rather than on top of the previous step's.
            HidePointer();
            ReactivateButtons();
            if (_tutorial != null && !_tutorial.Fulfilled)
            {
                RefreshButtons(_tutorial.CurrentStep.TutorialButtons);
            }

            // Announces completion with "refreshFinished", which OnRefresh ignores.
            _bus.Publish(new RefreshTutorialProviderMessage(this, "refreshFinished"));
        }

        /// <summary>
        /// Text stays hidden while the advisor moves. The method polls each frame until the popup
        /// manager's modal overlay is inactive, then slides the widget in and starts growing the
        /// bubble once the movement duration has passed.
        /// </summary>
        private IEnumerator ShowAdvisor(TweenPosition t)
        {
            Text.alpha = 0;
            Headline.alpha = 0;

            GameObject overlay = GameObject.FindObjectOfType<PopupManager>().ModalOverlay.gameObject;
            while (overlay.activeSelf)
            {
                yield return null;
            }

            t.gameObject.SetActive(true);
            t.PlayForward();
            t.duration = AdvisorMovementDuration;
            StartCoroutine(ResizeTextBubble(AdvisorBubbleWidth, AdvisorMovementDuration));
        }

        /// <summary>
        /// Moves the bubble width toward the target a little each frame after an optional delay in
        /// seconds, then calls RefreshText, which makes the labels visible again when the tutorial
        /// is active.
        /// </summary>
        private IEnumerator ResizeTextBubble(int width, float delay)
        {
            if (delay != 0)
            {
                yield return new WaitForSeconds(delay);
            }

            while (Bubble.width != width)
            {
                yield return null;
                // The one-pixel step toward the target keeps the width moving even when the lerp
                // step rounds down to zero.
                // Example: width 100 and target 600 at deltaTime 0.02 gives 100 + 500*0.1 = 150,
                // then 151.
                Bubble.width = (int) Mathf.Lerp(Bubble.width, width, Time.deltaTime*5) + Math.Sign(width - Bubble.width);
                // Stops within 2 pixels, because the one-pixel step can overshoot an exact match and
                // the loop would never end.
                if (Math.Abs(Bubble.width - width) <= 2)
                {
                    break;
                }
            }

            RefreshText();
        }

        /// <summary>
        /// Clears both labels unless the tutorial is active and unpaused, in which case they show
        /// the current step's localized headline and text at full opacity.
        /// </summary>
        private void RefreshText()
        {
            string head = string.Empty;
            string txt = string.Empty;
            if (_tutorial != null && !_tutorial.Fulfilled && !_tutorial.Paused)
            {
                head = _loca.GetString(_tutorial.CurrentStep.Headline);
                txt = _loca.GetString(_tutorial.CurrentStep.Text);
                Text.alpha = 1;
                Headline.alpha = 1;
            }
            if (Headline != null)
            {
                Headline.text = head;
            }
            if (Text != null)
            {
                Text.text = txt;
            }
        }

        /// <summary>
        /// A null or empty list means the step restricts nothing, so all locks are lifted.
        /// Otherwise everything is locked and only the TutorialButtons that match an entry are
        /// unlocked.
        /// </summary>
        private void RefreshButtons(IEnumerable<TutorialActiveButton> activeButtons)
        {
            if (activeButtons == null || activeButtons.Count() == 0)
            {
                ReactivateButtons();
                return;
            }
            DisableAll();

            IEnumerable<TutorialButton> tutorialButtons = gameObject.GetComponentsInChildren<TutorialButton>(true);
            foreach (TutorialButton button in tutorialButtons)
            {
                string buttonSubId = button.SubId != null ? (string) button.SubId.Get() : string.Empty;
                // A match needs an equal Id and either an empty SubId on the entry, which matches
                // any sub id, or an equal sub id. Example: entry ("A", "") unlocks every
                // TutorialButton with Id "A", while entry ("A", "2") unlocks only the one whose
                // SubId yields "2". A TutorialButton without a SubId compares as the empty string.
                TutorialActiveButton b =
                    activeButtons.FirstOrDefault(
                        b1 => b1.Id == button.Id && (b1.SubId == string.Empty || buttonSubId == b1.SubId));
                if (b != null)
                {
                    EnableAll(button);
                    if (b.Pointer != null)
                    {
                        PointTo(button, b.Pointer);
                    }
                }
            }
        }

        /// <summary>
        /// Needs DisableAll to have run first, because it reads _disabledButtons and
        /// _disabledBehaviours. It unlocks only components under the given button that DisableAll
        /// locked, and it also drops matched UIButtons from _disabledButtons.
        /// </summary>
        private void EnableAll(TutorialButton button)
        {
            IEnumerable<UIButton> buttons = button.GetComponentsInChildren<UIButton>(true);
            foreach (UIButton b in buttons)
            {
                if (_disabledButtons.Contains(b))
                {
                    b.isEnabled = true;
                    List<UIButton> stillDisabled = _disabledButtons.ToList();
                    stillDisabled.Remove(b);
                    _disabledButtons = stillDisabled.ToArray();
                }
            }

            IEnumerable<Behaviour> behaviours = button.GetComponentsInChildren<BubblingAction>(true);
            behaviours = behaviours.Concat(button.GetComponentsInChildren<UIToggle>(true));
            behaviours =
                behaviours.Concat(button.GetComponentsInChildren<GalsaNia.Quatatia.Helper.CardBarDragItem>());
            foreach (Behaviour b in behaviours)
            {
                if (_disabledBehaviours.Contains(b))
                {
                    // Drag items are locked through EnableDragFunction rather than enabled, so
                    // they are unlocked the same way.
                    if (b is GalsaNia.Quatatia.Helper.CardBarDragItem)
                    {
                        (b as GalsaNia.Quatatia.Helper.CardBarDragItem).EnableDragFunction = true;
                        continue;
                    }

                    b.enabled = true;
                }
            }
        }

        /// <summary>
        /// Locks every clickable component under this object and records what it changed, so that
        /// ReactivateButtons undoes only that.
        /// </summary>
        private void DisableAll()
        {
            IEnumerable<UIButton> allButtons = gameObject.GetComponentsInChildren<UIButton>(true);
            List<UIButton> disabledButtons = new List<UIButton>();
            List<GameObject> disabledObjects = new List<GameObject>();
            foreach (UIButton btn in allButtons)
            {
                // Buttons that are already disabled are left out, so ReactivateButtons will not
                // enable them later; a button named "ButtonBuy" is always taken, even when it is
                // disabled.
                if (btn.isEnabled || btn.name == "ButtonBuy")
                {
                    btn.isEnabled = false;
                    disabledButtons.Add(btn);
                    disabledObjects.Add(btn.gameObject);
                }
            }
            _disabledButtons = disabledButtons;

            IEnumerable<Behaviour> otherClickables = gameObject.GetComponentsInChildren<UIDragScrollView>(true);
            otherClickables = otherClickables.Concat(gameObject.GetComponentsInChildren<BubblingAction>(true));
            otherClickables = otherClickables.Concat(gameObject.GetComponentsInChildren<UIToggle>());
            otherClickables =
                otherClickables.Concat(gameObject.GetComponentsInChildren<GalsaNia.Quatatia.Helper.CardBarDragItem>());
            List<Behaviour> disabledBehaviours = new List<Behaviour>();
            foreach (Behaviour ms in otherClickables)
            {
                // Skips components that are already disabled and components on a GameObject whose
                // button was just locked.
                if (ms.enabled && !disabledObjects.Contains(ms.gameObject))
                {
                    if (ms is GalsaNia.Quatatia.Helper.CardBarDragItem)
                    {
                        (ms as GalsaNia.Quatatia.Helper.CardBarDragItem).EnableDragFunction = false;
                    }
                    else
                    {
                        ms.enabled = false;
                    }
                    disabledBehaviours.Add(ms);
                }
            }
            _disabledBehaviours = disabledBehaviours;

            IEnumerable<ExcludeFromTutorial> excluder = gameObject.GetComponentsInChildren<ExcludeFromTutorial>(true);
            foreach (ExcludeFromTutorial exclude in excluder)
            {
                // ExcludeFromTutorial components switch their own parts off here and back on in
                // ReactivateButtons.
                exclude.DeactivateComponents();
            }
            _excluder = excluder;
        }

        /// <summary>
        /// Takes a free pointer from the pool, aims it at the button with the step's config and
        /// starts the button's animation; HidePointer stops it again.
        /// </summary>
        private void PointTo(TutorialButton button, PointerConfig config)
        {
            TutorialPointer pointer = GetPointer();
            if (pointer != null)
            {
                pointer.gameObject.SetActive(true);
                pointer.PointTo(button, config);
                button.Animate = true;
            }
        }

        /// <summary>
        /// Deactivates every pooled pointer so that GetPointer can reuse it, and stops the
        /// animation on the button each pointer last pointed at.
        /// </summary>
        private void HidePointer()
        {
            foreach (TutorialPointer pointer in _pointerList)
            {
                pointer.gameObject.SetActive(false);
                pointer.TargetButton.Animate = false;
            }
        }

        /// <summary>
        /// Reuses the first inactive pointer. If all pointers are in use, it instantiates the
        /// Pointer prefab under PointerContainer, starts it inactive and adds it to the pool.
        /// </summary>
        private TutorialPointer GetPointer()
        {
            TutorialPointer pointer = _pointerList.FirstOrDefault(each => !each.gameObject.activeSelf);
            if (pointer == null)
            {
                pointer = NGUITools.AddChild(PointerContainer.gameObject, Pointer).GetComponent<TutorialPointer>();
                pointer.gameObject.SetActive(false);
                _pointerList.Add(pointer);
            }
            return pointer;
        }

        /// <summary>
        /// Restores exactly what DisableAll recorded, skipping entries whose objects have been
        /// destroyed, and nulls each record so that a second call does nothing.
        /// </summary>
        private void ReactivateButtons()
        {
            if (_disabledButtons != null)
            {
                foreach (UIButton button in _disabledButtons)
                {
                    if (button != null)
                    {
                        button.isEnabled = true;
                    }
                }

                _disabledButtons = null;
            }

            if (_disabledBehaviours != null)
            {
                foreach (Behaviour clickable in _disabledBehaviours)
                {
                    if (clickable == null)
                    {
                        continue;
                    }

                    if (clickable is GalsaNia.Quatatia.Helper.CardBarDragItem)
                    {
                        (clickable as GalsaNia.Quatatia.Helper.CardBarDragItem).EnableDragFunction = true;
                        continue;
                    }

                    clickable.enabled = true;
                }

                _disabledBehaviours = null;
            }

            if (_excluder != null)
            {
                foreach (ExcludeFromTutorial exclude in _excluder)
                {
                    if (exclude != null)
                    {
                        exclude.ActivateComponents();
                    }
                }

                _excluder = null;
            }
        }

        /// <summary>
        /// Both tutorial events lead to the same full refresh.
        /// </summary>
        void _tutorial_OnProgress(object sender, TutorialEventArgs args)
        {
            Refresh();
        }

        void _tutorial_OnTextChanged(object sender, TutorialEventArgs args)
        {
            Refresh();
        }

        /// <summary>
        /// Returns false only for a button this provider currently holds locked, and true when
        /// nothing is locked.
        /// </summary>
        public bool ShouldButtonBeEnabled(UIButton b)
        {
            if (_disabledButtons != null)
            {
                foreach (UIButton button in _disabledButtons)
                {
                    if (button == b)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
