/*
 * Moves one card of the horizontal card bar. The card rests at its parent's origin and rises by
 * ActiveYOffset while it is selected or while CardBar.ShowAllCards is set, and Update springs it
 * back when it drifts. A drag runs OnDragStart, OnDragDropStart, then OnDragDropMove, whose first
 * step picks either horizontal scrolling or vertical card movement. A release or a placement
 * hand-off ends the drag a frame later in WaitAndEndDragging. Selection lives on the parent
 * CardViewModel.
 */
using System.Collections;
using System.Linq;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using UnityEngine;
using System;

namespace GalsaNia.Quatatia.Helper
{
    public class CardBarDragItem : UIDragDropItem
    {
        #region Inspector settings

        //Card settings
        public int ActiveYOffset = 250;
        public float SpringStrength = 4f;
        /// <summary>
        /// DragFunctionBinder invokes this function with this card's game object when a vertical
        /// drag on a raised card leaves the card's top edge.
        /// </summary>
        public string DragFunctionName;
        public Binder DragFunctionBinder;

        //Dead zone settings
        public float ActiveDeadZone = 10f; //How far down the card needs to fall back in, before it becomes unselected (the upper position is ActiveYOffset)

        // Advanced settings:
        private bool _userDragIsPlacement = true;
        /// <summary>
        /// When false, clicks don't toggle selection, vertical drags don't move the card and no
        /// placement is started.
        /// </summary>
        public bool EnableDragFunction = true;
        #endregion

        private CardViewModel _cardViewModel;
        private SpringPosition _springPosition;
        /// <summary>
        /// Cleared only at the end of the frame after release, so a click in the release frame does
        /// not toggle selection.
        /// </summary>
        private bool _dragging;
        private bool _firstDragUpdate = true;
        //Used to determine the first update step of a drag event, to decide which direction is being dragged.

        private Camera _camera;
        private SwipeListConfig _swipeConfig;
        private CardViewModel[] _viewModels;

        /// <summary>
        /// Shared by all cards and read by CardBarDragScrollView; it is false while a vertical drag
        /// moves or places a card.
        /// </summary>
        public static bool IsHorizontalDragMovement = true;

        /// <summary>
        /// Proxies the parent CardViewModel's Selected, so the card must be active and have such a
        /// parent when this runs.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return CardViewModel.Selected;
            }

            set
            {
                if (CardViewModel.Selected != value)
                {
                    CardViewModel.Selected = value;

                }
            }
        }



        /// <summary>
        /// If the user drag action is currently a card placement interaction.<br />
        /// When true, the card bar shouldn't follow the current drag action at the same time.
        /// </summary>
        /// <value>
        /// <c>true</c> if [user drag is placement]; otherwise, <c>false</c>.
        /// </value>
        public bool UserDragIsPlacement
        {
            get { return _userDragIsPlacement; }
            set { _userDragIsPlacement = value; }
        }

        /// <summary>
        /// _CardViewModel has to be lazy, because viewmodels aren't always instantiated in viewmodel editor and will no longer
        /// be instantiated when the view is active and inactive,
        /// </summary>
        private CardViewModel CardViewModel
        {
            // Looked up only while the card is active, and cached once found; a missing component
            // is logged and looked up again on the next access.
            get
            {
                if (_cardViewModel == null && gameObject.activeInHierarchy)
                {
                    if (mTrans == null || mTrans.parent == null)
                    {
                        mTrans = transform;
                    }
                    _cardViewModel = mTrans.parent.GetComponent<CardViewModel>();

                    if (_cardViewModel == null)
                    {
                        Logger.Log("[CardBar] A CardViewModel is required!", LogLevel.ERROR);

                    }
                }

                return _cardViewModel;
            }

            set
            {
                _cardViewModel = value;
            }
        }

        /// <summary>
        /// This is also lazy, but this workaround is kind of hard to follow..
        /// Is there really no other way? :(
        /// </summary>
        private SwipeListConfig SwipeConfig
        {
            get
            {
                if (_swipeConfig == null && mDragScrollView != null)
                {

                    // Cached after the first successful lookup; it stays null while there is no
                    // drag scroll view.
                    _swipeConfig = mDragScrollView.scrollView.GetComponent<SwipeListConfig>();
                }

                return _swipeConfig;
            }

            set
            {
                _swipeConfig = value;
            }
        }
        private CardViewModel[] ViewModels
        {
            get
            {
                if (_viewModels == null && mDragScrollView != null)
                {

                    // Cached at first access; SetDragScrollViewActive walks this list.
                    _viewModels = mDragScrollView.scrollView.GetComponentsInChildren<CardViewModel>();
                }

                return _viewModels;
            }

            set
            {
                _viewModels = value;
            }
        }

        protected override void Start()
        {
            base.Start();
            cloneOnDrag = false;
        }

        private void Awake()
        {
            if (CardBar.ShowAllCards)
            {
                transform.localPosition += new Vector3(0, ActiveYOffset, 0);
            }
        }

        private void Update()
        {
            if (CardBar.ShowAllCards || !_dragging)
            {
                // Restarts the spring only when none is running and the card is 0.1 or more away
                // from its target.
                if (_springPosition == null || !_springPosition.enabled)
                {
                    if (!IsCardAtTarget())
                    {
                        SpringToCurrentTarget();
                    }
                }


            }
        }

        public void SpringToCurrentTarget()
        {
            var target = GetCurrentTarget();

            // Tiny gaps snap directly instead of starting a spring.
            if (Vector3.Distance(mTrans.localPosition, target) > .1f)
            {
                _springPosition = SpringPosition.Begin(gameObject, target,
                                    SpringStrength);
            }
            else
            {
                mTrans.localPosition = target;
            }
        }

        public void SpringToOffsetPosition(Vector3 offsetPosition)
        {
            // For example, a raised target of 250 plus an offset of 50 gives y 300; Update pulls
            // the card back to its plain target once the spring is no longer enabled.
            var target = GetCurrentTarget();
            target = target + offsetPosition;
            _springPosition = SpringPosition.Begin(gameObject, target,
                                    SpringStrength);
        }

        public bool IsCardAtTarget()
        {
            var distance = Vector3.Distance(mTrans.localPosition, GetCurrentTarget());
            return distance < .1f;
        }

        private Vector3 GetCurrentTarget()
        {
            // Targets sit at the parent's origin, raised by ActiveYOffset when the card is
            // selected or all cards are shown, for example (0, 250, 0).
            var target = Vector3.zero;
            if (IsSelected || CardBar.ShowAllCards)
            {
                target += new Vector3(0, ActiveYOffset, 0);
            }

            return target;
        }

        public void OnCardClicked()
        {
            if (EnableDragFunction && !_dragging)
            {
                IsSelected = !IsSelected;

                // With ShowAllCards the card stays raised, so only the selection flips.
                if (!CardBar.ShowAllCards)
                {
                    SpringToCurrentTarget();
                }
            }
        }

        protected override void OnDragStart()
        {
            _dragging = true;

            if (_springPosition != null && _springPosition.enabled)
            {
                _springPosition.enabled = false;
            }

            SetDragScrollViewActive(false);

            OnDragDropStart();
        }

        /// <summary>
        /// Overrides the base start without calling it, so the card keeps its parent and only its
        /// collider is disabled.
        /// </summary>
        protected override void OnDragDropStart()
        {
            _firstDragUpdate = true;

            if (mCollider != null)
            {
                mCollider.enabled = false;
            }

            mTouchID = UICamera.currentTouchID;
            mParent = mTrans.parent;
            mRoot = NGUITools.FindInParents<UIRoot>(mParent);
            NGUITools.MarkParentAsChanged(gameObject);
        }

        /// <summary>
        /// The first move step chooses the direction: it is vertical when the y change exceeds half
        /// the x change. For example, (4, 3) counts as vertical and (10, 3) as horizontal. A
        /// horizontal first step only sets the scroll state and springs the card back.
        /// </summary>
        protected override void OnDragDropMove(Vector3 delta)
        {
            //First action when drag moves upwards - disable DragScrollView
            if (_firstDragUpdate && Math.Abs(delta.y) > Math.Abs(delta.x)/2)
            {
                _firstDragUpdate = false;
                SetDragScrollViewActive(false);
            }
            else if (_firstDragUpdate)
            {
                _firstDragUpdate = false;
                // Scrolling resumes only when no toggle in this card's group is active.
                SetDragScrollViewActive(UIToggle.GetActiveToggle(CardViewModel.Toggle.group) == null);
                SpringToCurrentTarget();
                return;
            }

            // A raised card whose vertical drag reaches above its top edge turns the drag into a
            // placement.
            if (IsSelected || CardBar.ShowAllCards)
            {
                if (!IsHorizontalDragMovement && IsTouchAboveCard())
                {
                    ProcessUserDragCardPlacement();
                    return;
                }
            }

            //If the parking component is not active, or we're not dragging upwards, use the drag scrollview
            if (!IsHorizontalDragMovement && !EnableDragFunction)
            {
                return;
            }


            if (!IsHorizontalDragMovement && !CardBar.ShowAllCards)
            {
                // Keeps y between 0 and ActiveYOffset; for example, y 240 plus 20 with an offset
                // of 250 clamps to 250. The clamping branches also reset x to 0.
                if (mTrans.localPosition.y + delta.y >= 0 && mTrans.localPosition.y + delta.y <= ActiveYOffset)
                {
                    mTrans.localPosition += new Vector3(0, delta.y, 0);
                }
                else if (mTrans.localPosition.y + delta.y > ActiveYOffset)
                {
                    mTrans.localPosition = new Vector3(0, ActiveYOffset, 0);
                }
                else if (mTrans.localPosition.y + delta.y < 0)
                {
                    mTrans.localPosition = Vector3.zero;
                }

                // The card counts as selected once it is within ActiveDeadZone of the top, for
                // example at y 240 or more for an offset of 250 and a dead zone of 10.
                IsSelected = mTrans.localPosition.y >= (ActiveYOffset - ActiveDeadZone);
            }
        }

        private void ProcessUserDragCardPlacement()
        {
            if (EnableDragFunction)
            {
                if (!IsSelected && CardBar.ShowAllCards)
                {
                    IsSelected = true;
                }

                DragFunctionBinder.Invoke(DragFunctionName, gameObject);
                var parkInput = FindObjectOfType<ParkInputComponent>().gameObject;
                // Points the current touch's dragged, pressed and current objects at the
                // ParkInputComponent object, handing the gesture over from the card.
                UICamera.currentTouch.dragged = parkInput;
                UICamera.currentTouch.pressed = parkInput;
                UICamera.currentTouch.current = parkInput;
                // Calls the base release directly, skipping this class's override and its
                // selection and spring logic.
                base.OnDragDropRelease(null);
                StartCoroutine(WaitAndEndDragging());
            }
        }

        private void SetDragScrollViewActive(bool active)
        {
            // Switches the drag scroll view of every cached card, not only this one's.
            foreach (var card in ViewModels)
            {
                card.DragItem.mDragScrollView.enabled = active;
            }

            IsHorizontalDragMovement = active;
        }

        protected override void OnDragDropRelease(GameObject surface)
        {
            base.OnDragDropRelease(surface);

            if (!CardBar.ShowAllCards)
            {
                // Outside show-all mode, a release uses the same dead zone as a move to decide
                // selection, then springs the card home.
                IsSelected = mTrans.localPosition.y >= (ActiveYOffset - ActiveDeadZone);
                SpringToCurrentTarget();
            }

            // Stays true only until the end of the frame, and only if the drag was vertical.
            _userDragIsPlacement = !IsHorizontalDragMovement;

            StartCoroutine(WaitAndEndDragging());
        }

        private IEnumerator WaitAndEndDragging()
        {
            // Waits for the end of the frame so events in the release frame still see the drag as
            // active.
            yield return new WaitForEndOfFrame();
            _dragging = false;
            _userDragIsPlacement = true;
            var t = UIToggle.GetActiveToggle(CardViewModel.Toggle.group);
            // Scrolling stays off while the active toggle of this card's group sits on the page
            // currently visible in the swipe list.
            var inactive = t != null && t.transform.IsChildOf(SwipeConfig.GetCurrentVisiblePage().transform);
            SetDragScrollViewActive(!inactive);
        }

        private bool IsTouchAboveCard()
        {
            Vector2 touch1Pos;
            var touches = UnityEngine.Input.touches;

            if (touches.Count() != 0)
            {
                touch1Pos = touches[0].position;
            }
            else
            {
                touch1Pos = UnityEngine.Input.mousePosition;
            }

            if (_camera == null)
            {
                _camera = NGUITools.FindCameraForLayer(gameObject.layer);
            }

            var touchWorld = _camera.ScreenToWorldPoint(touch1Pos);

            var localTouch = mTrans.worldToLocalMatrix.MultiplyPoint3x4(touchWorld);

            // Index 1 of an NGUI widget's local corners is its top-left corner, so this tests the
            // touch point against the widget's top edge in card space.
            if (localTouch.y > gameObject.GetComponent<UIWidget>().localCorners[1].y)
                return true;

            return false;
        }

        /// <summary>
        /// A context-menu reset that leaves the card unselected at its target, with its spring
        /// stopped and its scroll view and collider enabled.
        /// </summary>
        [ContextMenu("ResetCard")]
        public void Reset()
        {
            IsSelected = false;
            transform.localPosition = GetCurrentTarget();
            _dragging = false;

            if (_springPosition != null && _springPosition.enabled)
            {
                _springPosition.enabled = false;
            }

            _userDragIsPlacement = true;

            if (mDragScrollView != null)
            {
                mDragScrollView.enabled = true;
            }

            if (mCollider != null)
            {
                mCollider.enabled = true;
            }
        }

        public static void ResetStatics()
        {
            IsHorizontalDragMovement = true;
        }
    }
}
