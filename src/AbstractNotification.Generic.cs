/*
 * Base behaviour for popups that carry typed notification data. It builds button objects under
 * ButtonContainer, takes data through SetData, and hands that data, cast to T, to the subclass's
 * ProcessData. Showing waits for the layout group's onReposition, which starts the fade-in. When
 * OnAnimFinished runs, it either repositions the buttons and calls OnShown, or, if _closing is
 * set, clears the buttons, drops _data, tells PopupManager to close and calls OnClosed.
 * CloseInstant and any CloseCurrentPopupMessage on the bus tear the popup down without animation.
 */
using UnityEngine;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;

using System;

/// <summary>
/// Close and CloseInstant pass the closing popup itself to this callback.
/// </summary>
public delegate void NotificationDelegate(INotification notificaton);

public abstract class AbstractNotification <T> : ViewModelBehavior,INotification where T:INotificationData
{
	public PopupManager Manager;
	public GalsaNia.Scripts.Layout.LayoutGroup ButtonContainer;
	public GameObject ButtonPrefab;
	/// <summary>
	/// Invoked by Close or CloseInstant before teardown; StandardBackendNotification assigns it
	/// from its data.
	/// </summary>
	protected NotificationDelegate _onClose;

	/// <summary>
	/// Only buttons whose UIButton was found in AddButton are listed; every teardown path
	/// deregisters them and replaces the list.
	/// </summary>
	private List<NotificationButton> _buttons;
	protected INotificationData _data;
	/// <summary>
	/// Re-casts the stored _data on every read, so it reflects SetData and the teardown paths that
	/// clear _data.
	/// </summary>
	protected T Data { get { return (T)_data; } }
	/// <summary>
	/// Set by InternalClose before the reverse animation, and cleared by FadeIn; it tells
	/// OnAnimFinished whether a close or a show just ended.
	/// </summary>
	protected bool _closing;

	protected AbstractNotification() {}

	public int NotificationId { get; set; }

	public int Id { get; set; }

	public virtual float Delay {
		get {
			return 0;
		}
	}

	public override void OnAwake ()
	{
		base.OnAwake ();
		_buttons = new List<NotificationButton> ();
		// By default, one CloseCurrentPopupMessage makes every subscribed popup clear itself and
		// call Manager.CloseCurrentPopup.
		_bus.Subscribe<CloseCurrentPopupMessage> (OnCloseMessage);
	}

	protected override void LateInit(){
		base.LateInit ();
	}

	/// <summary>
	/// PopupManager calls this before SetData; buttons exist at once, but fade-in waits for the
	/// container's onReposition.
	/// </summary>
	public virtual void AddButtons(IEnumerable<NotificationButton> buttons) {
		foreach (NotificationButton button in buttons) {
			AddButton(button);
		}

		// register for onReposition event since the layout-engine
		// works at the end of the frame
		ButtonContainer.repositionNow = true;
		ButtonContainer.onReposition += OnReposition;
	}


	private void OnReposition() {
		// Unsubscribing first makes the handler run once per AddButtons call.
		ButtonContainer.onReposition -= OnReposition;
		FadeIn ();
		Reposition ();
	}

	protected virtual void Reposition() {
		ButtonContainer.repositionNow = true;
	}

	private void FadeIn() {
		//use the UIPlayAnimation, if any, to make popups look fancy
		UIPlayAnimation animation = GetComponent<UIPlayAnimation>();
		if (animation != null) {
			_closing = false;
			animation.Play(true);
		}
	}
		

	public virtual void OnAnimFinished() {


		// A popup whose data was already cleared returns here, so it is not closed a second time.
		if (_data == null) {
			return;
		}

		//playanimation callback
		if (_closing) {
			
			foreach (NotificationButton button in _buttons) {
				button.Deregister();
			}
			//clear all buttons


			_buttons = new List<NotificationButton>();
			foreach (Transform go in ButtonContainer.children) {
				if (go != null) {
					NGUITools.Destroy(go.gameObject);
				}
			}

			//reset data so that we dont recall close multiple times
			_data = null;

			Manager.CloseCurrentPopup();
			//reset scale so that the next popup starts small again and not big
			transform.localScale = new Vector3(1,1,1);

			OnClosed();
		}else{
			
			//reposition buttons, otherwise they are hidden
			foreach (NotificationButton button in _buttons) {
				button.Reposition();
			}
			ButtonContainer.repositionNow = true;

			OnShown();
		}
	}

	protected virtual void OnShown(){}
	protected virtual void OnClosed(){}

	public virtual void Close()
	{
		if (_onClose != null) {
			_onClose(this);
		}
		InternalClose ();
	}

	/// <summary>
	/// Same teardown as the closing branch of OnAnimFinished, but without animation; _data is kept
	/// and OnClosed is not called.
	/// </summary>
	public virtual void CloseInstant(){
		if (_onClose != null) {
			_onClose(this);
		}
		foreach (NotificationButton button in _buttons) {
			button.Deregister();
		}
		//clear all buttons


		_buttons = new List<NotificationButton>();
		foreach (Transform go in ButtonContainer.children) {
			if (go != null) {
				NGUITools.Destroy(go.gameObject);
			}
		}

		Manager.CloseCurrentPopup();    
	}

	protected virtual void InternalClose()
	{

		//use the UIPlayAnimation, if any, to make popups look fancy
		UIPlayAnimation animation = GetComponent<UIPlayAnimation>();
		// With an animation, teardown is deferred to OnAnimFinished through _closing; without one,
		// it happens here and OnClosed is not called.
		if (animation != null) {
			_closing = true;
			animation.Play(false);
		}else{
			//clear all buttons
			foreach (NotificationButton button in _buttons) {
				button.Deregister();
			}
			_buttons = new List<NotificationButton>();
			foreach (Transform go in ButtonContainer.children) {
				if (go != null) {
					NGUITools.Destroy(go.gameObject);
				}
			}

			Manager.CloseCurrentPopup();
		}

	}

	public void SetData(INotificationData data)
	{
		// Stored before ProcessData so that subclass code reading Data sees the new value; data
		// not assignable to T throws on the cast after _data is already replaced.
		_data = data;
		ProcessData((T)data);
	}

	public INotificationData GetData()
	{
		return _data;
	}
	#region MessageBus Callbacks 

	protected virtual void OnCloseMessage(CloseCurrentPopupMessage msg){
		foreach (NotificationButton button in _buttons) {
			button.Deregister();
		}
		//clear all buttons

		_buttons = new List<NotificationButton>();
		foreach (Transform go in ButtonContainer.children) {
			if (go != null) {
				NGUITools.Destroy(go.gameObject);
			}
		}

		// Clearing _data makes a close animation that is still running return early in
		// OnAnimFinished.
		_data = null;

		Manager.CloseCurrentPopup();
	}

	#endregion
	#region Helpers
	/// <summary>
	/// The prefab instance is always parented under ButtonContainer, but it is tracked and wired to
	/// this popup only if it or a child has a UIButton.
	/// </summary>
	protected virtual void AddButton(NotificationButton buttonInfo) {
		// cache buttonContainer
		GameObject go = NGUITools.AddChild(ButtonContainer.gameObject, ButtonPrefab);

		UIButton buttonClass = go.GetComponent<UIButton>();

		// if immediate class isnt found try to find container
		if (buttonClass == null) {
			buttonClass = go.gameObject.GetComponentInChildren<UIButton>();
		}

		// if found register event
		if (buttonClass != null) {
			buttonInfo.Register(buttonClass);
			buttonInfo.Notification = this;
			_buttons.Add(buttonInfo);
		}
	}
		
	protected void HideButtons(){
		foreach (NotificationButton button in _buttons) {
			button.Hide ();
		}
	}

	protected void ShowButtons(){
		foreach (NotificationButton button in _buttons) {
			button.Show ();
		}
	}
	#endregion

	/// <summary>
	/// Called from SetData with the data already cast.
	/// </summary>
	protected abstract void ProcessData(T data);
}
