/*
 * Plays the cloud transition that covers the screen while parks change, and the camera zoom linked
 * to it. Showing with closing animation plays the cloud tweens in reverse and zooms out. The first
 * cloud's finish then publishes CloudsClosedMessage. The clouds open and zoom in again when a hide
 * message arrives, or one second after a park message that follows a show. Update moves the
 * camera's orthographic size toward _zoomTarget each frame. A target of zero means no zoom is
 * running.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Friends.Visit
{
    public class ZoomCloudsEffect : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it points to the last effect that woke.
        /// </summary>
        public static ZoomCloudsEffect Instance;

        public float TweenDuration = 2f;
        public float ZoomSpeed = 0.3f;
        
        private TweenPosition[] _clouds;
        private IMessageBus _bus;
        private CameraComponent _cameraComponent;
        private float _zoomTarget;

        private bool _isLoading;

        private MessageSubscriptionToken[] _subscriptions;

        void Awake()
        {
            // Includes inactive children, so hidden clouds are found too.
            this._clouds = gameObject.GetComponentsInChildren<TweenPosition>(true);

            // Clouds start invisible and only become opaque after the first tween has run in
            // WaitAndInit.
            this.SetAlpha(0f);

            Instance = this;

            var services = ServiceLocator.Instance;
            this._bus = services.GetService<IMessageBus>();
            // Kept so OnDestroy can dispose every subscription.
            this._subscriptions = new[] {
                this._bus.Subscribe<ParkMessage>(this.OnParkInitialized),
                this._bus.Subscribe<ShowCloudLoadingScreenMessage>(this.OnShow),
                this._bus.Subscribe<HideCloudLoadingScreenMessage>(this.OnHide)
            };

            this._cameraComponent = FindObjectOfType<CameraComponent>();
            StartCoroutine(this.WaitAndInit());
        }

        void OnDestroy()
        {
            foreach (var subscription in this._subscriptions)
                subscription.Dispose();
        }

        private IEnumerator WaitAndInit()
        {
            // Waits one second, plays all cloud tweens forward, then waits one tween length before
            // making the clouds opaque.
            yield return new WaitForSeconds(1f);
            foreach (var tween in this._clouds)
            {
                tween.PlayForward();
            }

            yield return new WaitForSeconds(this.TweenDuration);


            this.SetAlpha(1f);
        }

        void Update()
        {
            if (this._zoomTarget != 0 && Math.Abs(this._cameraComponent.mainCamera.orthographicSize - this._zoomTarget) > 0.1f)
            {
                // Moves ZoomSpeed of the remaining gap each frame: from 24 toward 8 at 0.3, the
                // size goes to 19.2, then 15.84, and so on.
                this._cameraComponent.mainCamera.orthographicSize += Mathf.Lerp(
                    this._cameraComponent.mainCamera.orthographicSize,
                    this._zoomTarget,
                    this.ZoomSpeed) - this._cameraComponent.mainCamera.orthographicSize;
            }
            else if (this._zoomTarget != 0)
            {
                // Within 0.1 of the target, the size snaps to it and zooming stops by setting the
                // target back to zero.
                if (Math.Abs(this._cameraComponent.mainCamera.orthographicSize - this._zoomTarget) < 0.1f)
                {
                    this._cameraComponent.mainCamera.orthographicSize = this._zoomTarget;
                    // The zoom restriction is restored only after zooming in to 8; after a zoom
                    // out to 30 it stays lifted.
                    if (this._zoomTarget == 8f)
                    {
                        this._cameraComponent.ignoreZoomResctriction = false;
                    }
                    
                    this._zoomTarget = 0;
                }
            }
        }

        private void AnimateZoom(bool open)
        {
            // The restriction is lifted so the camera can pass the usual zoom limits while
            // animating.
            this._cameraComponent.ignoreZoomResctriction = true;

            if (open)
            {
                // Opening jumps the size to 24 first and then eases to 8; closing eases from the
                // current size to 30.
                this._cameraComponent.mainCamera.orthographicSize = 24f;
            }
            
            this._zoomTarget = open ? 8f : 30f;
        }

        private void OnHide(HideCloudLoadingScreenMessage obj)
        {
            this.AnimateClouds(true);
            this.AnimateZoom(true);
        }

        private void OnShow(ShowCloudLoadingScreenMessage obj)
        {
            // Marks a load in progress so the next park message opens the clouds.
            this._isLoading = true;
            if (!obj.AnimateClosing)
            {
                // Without a closing animation, the clouds jump to their start position and the
                // camera is not zoomed.
                this.ResetClouds();
                return;
            }
            
            this.AnimateClouds(false);
            this.AnimateZoom(false);
        }

        private void ResetClouds()
        {
            foreach (var tween in this._clouds)
            {
                tween.ResetToBeginning();
            }
        }

        private void OnParkInitialized(ParkMessage message)
        {
            if (this._isLoading)
            {
                // Park messages that arrive when no load is in progress do not open the clouds.
                StartCoroutine(this.WaitAndOpen());
            }
            this._isLoading = false;
        }

        private IEnumerator WaitAndOpen()
        {
            yield return new WaitForSeconds(1f);
            this.AnimateClouds(true);
            this.AnimateZoom(true);
        }

        private void AnimateClouds(bool open)
        {
            foreach (var tween in this._clouds)
            {
                tween.Play(open);
            }

            // Only the first cloud's closing tween reports the finish, so CloudsClosedMessage is
            // published once per close.
            var tween2 = this._clouds[0];
            if (tween2 != null)
            {
                if (!open)
                {
                    tween2.SetOnFinished(this.OnCloseTweenFinished);
                }
            }
        }

        private void OnCloseTweenFinished()
        {
            this._bus.Publish(new CloudsClosedMessage(this));
        }

        private void SetAlpha(float alpha)
        {
            // Gathers the tweens again if called before Awake has filled the array, or if it is
            // empty.
            if (this._clouds == null || this._clouds.Count() == 0)
            {
                this._clouds = gameObject.GetComponentsInChildren<TweenPosition>(true);
            }

            foreach (var tween in this._clouds)
            {
                // Each tween's duration is also set to TweenDuration here.
                tween.duration = this.TweenDuration;
                tween.GetComponent<UIWidget>().alpha = alpha;
            }
        }

        [ContextMenu("ShowClouds")]
        private void ShowCloudsDebug()
        {
            this.SetAlpha(1f);
        }

        [ContextMenu("HideClouds")]
        private void HideCloudsDebug()
        {
            this.SetAlpha(0f);
        }
    }
}
