using System;
using System.Collections;
using UnityEngine;
using GalsaNia.Quatatia.Helper;

/// <summary>
/// This component enables fast-swipes for a list: when a drag is fast enough, the list is centered on the next page
/// instead of the nearest child.
/// 
/// Usage:
/// - add UIFastSwiper to the object holding UICenterOnChild and UpdatableWrapContent, inside a UIScrollView.
/// - the page buttons can call PagerJumpNext() and PagerJumpPrev().
/// </summary>
public class UIFastSwiper : MonoBehaviour{

	// List of attributes that define when a drag counts as a fast swipe

	public float minFastSwipeTime = .1f;
	public float maxFastSwipeTime = .4f;
	public float minFastSwipeSpeed = 100;

	// Private variables

	private bool waitingForPagerJump;
	private bool pageJumping;

	/// Page that was centered when the drag started.
	private UnityEngine.Transform _centeredPageOnDragStart;
	private UICenterOnChild _centerOnChild;
	private GalsaNia.Quatatia.Helper.UpdatableWrapContent _content;
	private UIScrollView _scrollView;
	private float _swipeStartTime;
	
	/// <summary>
	/// only moves to the next page if a swipe is detected, and then recenters
	/// </summary>
	public bool CheckForFastSwipe(){
				
		UnityEngine.Transform Centered = _centerOnChild.transform;
		if (waitingForPagerJump || pageJumping) return true;
		
		// A start time of zero means no drag is being tracked; the timer is reset here so every
		// drag is only checked once.
		if (Math.Abs(_swipeStartTime) <= 0) return false;
		
		
		float startTime = _swipeStartTime;
		_swipeStartTime = 0;
		
		// If there are no child panels, exit.
		// If we're dealing with a horizontal scrollview and the drag was not primarily horizontal, exit.
		if (Centered.childCount == 0 ||
			UICamera.currentTouch == null ||
			Math.Abs(UICamera.currentTouch.totalDelta.y) > Math.Abs(UICamera.currentTouch.totalDelta.x) ||
			_scrollView.movement == UIScrollView.Movement.Vertical ||
				_scrollView.panel == null){
			return false;
		}
		
		
		float dragDelta;
		dragDelta = UICamera.currentTouch.totalDelta.x;
		
		float passedTime = Time.time - startTime;
		// Speed is in touch units per second; for example 60 units over 0.2 seconds gives 300,
		// which passes the default minimum of 100.
		float dragSpeed = Math.Abs(dragDelta) / passedTime;
		
		// Both overly short and overly long drags are rejected; by default the drag must last
		// between 0.1 and 0.4 seconds.
		if (passedTime < maxFastSwipeTime && passedTime > minFastSwipeTime && dragSpeed >= minFastSwipeSpeed){  //Check if fast enough
			
			JumpToNextPage(Centered, true);
			return true;
		}
		else {
			return false;
		}
	}
	
	/// <summary>
	/// Called while dragging; remembers the start time and the centered page when a new drag begins.
	/// </summary>
	public void notifyAboutDragEvent(){
		if (Math.Abs(_swipeStartTime) <= 0) {
			_swipeStartTime = Time.time;
			_centeredPageOnDragStart = _centerOnChild.GetClosestChild();
		}
	}
	
	public void PagerJumpNext(){
		PrepPageJump(1);
	}
	
	public void PagerJumpPrev(){
		PrepPageJump(-1);
	}
	
	public bool Recenter(){
		
		return CheckForFastSwipe();
		
	}

	public void Update(){
		if (pageJumping){
			// The jump counts as finished once the spring animation has switched itself off.
			if (!_scrollView.GetComponent<SpringPanel>().enabled){
				pageJumping = false;
			}
		}
	}

	protected virtual void PrepPageJump(int direction){
		SpringPanel panel = _scrollView.gameObject.GetComponent<SpringPanel>();
		// Ignored while a spring animation or another pager jump is running, so quick repeated
		// clicks do not stack.
		if ((panel != null && panel.enabled) || waitingForPagerJump) return;
		
		// A small scroll in the requested direction moves the content before the jump; the
		// direction sign chooses which neighbour becomes closer.
		_scrollView.Scroll(0.05f * direction);
		_centeredPageOnDragStart = _centerOnChild.GetClosestChild();
		waitingForPagerJump = true;
		StartCoroutine(WaitSeconds());
	}
	
	/// <summary>
	/// Only if the momentum/drag is strong enough, go to the next page.
	/// </summary>
	private void JumpToNextPage(UnityEngine.Transform trans, bool jumpToSecondClosest = false){
		Vector3[] corners = _scrollView.panel.worldCorners;	// Get the widget's world coordinates
		Vector3 mc = (corners[2] + corners[0]) * 0.5f;
		
		// Leftover momentum is projected ahead and then cleared, so the target is picked from
		// where the list would have drifted to.
		Vector3 dragRemain = -_scrollView.currentMomentum * (_scrollView.momentumAmount * 0.1f);
		_scrollView.currentMomentum = Vector3.zero;
		Vector3 centerToCheck = mc - dragRemain;
				
		
		int count = trans.childCount;
		Transform nearestChild = null;
		Transform secondNearestChild = null;
		float dist1 = float.MaxValue;
		float dist2 = float.MaxValue;
		for (int i = 0, imax = count; i < imax; ++i){
			Transform t = trans.GetChild(i);
			if (!trans.GetChild(i).gameObject.activeInHierarchy){
				continue;
			}
			float sqrDist = Vector3.SqrMagnitude(t.position - centerToCheck);
			
			// Keeps the two closest active children; the old nearest moves to second place when a
			// closer one turns up.
			if (sqrDist < dist1){
				secondNearestChild = nearestChild;
				dist2 = dist1;
				dist1 = sqrDist;
				nearestChild = t;
			}
			else if (sqrDist < dist2){
				secondNearestChild = t;
				dist2 = sqrDist;
			}
			
		}
		
		bool WentTowardsSecondTransform = false;
		if (UICamera.currentTouch != null && _scrollView.movement == UIScrollView.Movement.Horizontal && secondNearestChild != null){
			// Checks whether the drag already moved the list toward the second-closest child.
			if (
				(UICamera.currentTouch.totalDelta.x > 0 && 
					secondNearestChild.transform.position.x > nearestChild.transform.position.x) ||
				(UICamera.currentTouch.totalDelta.x < 0 && 
					secondNearestChild.transform.position.x < nearestChild.transform.position.x)){						
				WentTowardsSecondTransform = true;
			}
		}
		
		Transform nextPageTransform;
		// Moves on to the neighbouring page only when the centre has not left the page the drag
		// started on; otherwise the nearest child is already the new page.
		if (!WentTowardsSecondTransform && jumpToSecondClosest && nearestChild == _centeredPageOnDragStart){
			nextPageTransform = secondNearestChild;
		} 
		else {
			nextPageTransform = nearestChild;
		}
		
		if (nextPageTransform == null) return;

		Vector3 towards = nextPageTransform.position - centerToCheck;
		if (nextPageTransform.gameObject.activeInHierarchy){
			
			_content.CenterOnChild.CenterOn(nextPageTransform);
		}
		
		float searchMovementForce = _scrollView.movement == UIScrollView.Movement.Horizontal ? towards.x : towards.y;
		// Passes on the signed offset along the scroll axis toward the chosen page.
		_content.FastSwiperMovementDirection = searchMovementForce;
	}
	
	private void Start(){
		_scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		_scrollView.dragSubscriber = this;
		_centerOnChild = this.GetComponent<UICenterOnChild>();
		_centerOnChild.subscribeToRecenterCalls(this);
		_content = gameObject.GetComponent<GalsaNia.Quatatia.Helper.UpdatableWrapContent>();
	}
	
	//--------
	// COROUTINES
	//--------
	private IEnumerator WaitSeconds(){
		// The short wait lets the 0.05 scroll from PrepPageJump take effect before the target page
		// is picked.
		yield return new WaitForSeconds(0.1f);
		waitingForPagerJump = false;
		pageJumping = true;
		JumpToNextPage(_centerOnChild.transform, true);
	}
}
