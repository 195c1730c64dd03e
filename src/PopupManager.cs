/*
 * Queues ShowPopupMessage requests and shows them one at a time by activating the child whose
 * component matches the requested type. The highest-priority eligible request wins: outside an own
 * instance only requests with ShowInForeignPark qualify, and while a window is open only those
 * with ShowWhenWindowOpen. A popup calls CloseCurrentPopup when done, which deactivates it,
 * publishes PopupClosedMessage, hides the overlay and tries the next request. Update retries when
 * nothing is active and the current instance is own.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;

using GalsaNia.Quatatia.Park;
public class PopupManager:MonoBehaviour {
	public UIPanel ModalOverlay;

	private IMessageBus _messageBus;
	private List<ShowPopupMessage> _popupQueue;
	/// <summary>
	/// Set before the delayed show, so requests arriving during the delay are queued rather than
	/// shown.
	/// </summary>
	private GameObject _activePopup;
	private Type _activePopupType;
	private IInstanceManager _instanceManager;


	private void Awake () {
		IServiceLocator serviceLocator = ServiceLocator.Instance;
		_messageBus = serviceLocator.GetService<IMessageBus>();
		_messageBus.Subscribe<ShowPopupMessage>(ShowPopup);
		_instanceManager = serviceLocator.GetService<IInstanceManager> ();
		_popupQueue = new List<ShowPopupMessage>();
	}

	// this is called from all other popups in the game => need to close them before it will show the next one
	public void CloseCurrentPopup() {
		if (_activePopup != null) {
			_activePopup.SetActive(false);
			
			_messageBus.Publish<PopupClosedMessage>(new PopupClosedMessage(this, _activePopupType));
		}

		// Cleared even when nothing was active, so the queue can advance.
		_activePopup = null;
		_activePopupType = null;
		HideOverlay();

		ShowNextFromQueue();
	}
	#region EventCallbacks

	public bool HasNext(){
		return _popupQueue.Count > 0;
	}

	private void ShowPopup(ShowPopupMessage message){
		_popupQueue.Add(message);
		
		if (_activePopup == null) {
			ShowNextFromQueue();
		}
	}

	private void Update(){
		//check if we have a popup in the queue and should show it
		if (_popupQueue.Any() && _activePopup == null && _instanceManager.Current.IsOwn) {
			ShowNextFromQueue ();
		}
	}
	#endregion

	#region Helpers
	private void ShowNextFromQueue() {
		//first sort by priority value get max
		if (_popupQueue.Count > 0) {
			// Sorts by priority, highest first: priorities 1, 5, 3 become 5, 3, 1.
			_popupQueue.Sort (SortByPriority);

			ShowPopupMessage popup;

			if (!_instanceManager.Current.IsOwn) {
				popup = _popupQueue.FirstOrDefault (p => p.Data.ShowInForeignPark);
			} else if (Navigator.IsWindowOpen) {
				popup = _popupQueue.FirstOrDefault (p => p.Data.ShowWhenWindowOpen);
			} else {
				popup = _popupQueue.First ();
			}

			// If no request qualifies, all requests stay queued for a later attempt.
			if (popup != null) {
				BuildFrontendPopup (popup.PopupType, popup.Buttons, popup.Data);
				// The request is removed even if no child has the requested type, and in that case
				// nothing becomes active.
				_popupQueue.Remove (popup);
			}
		}
	}

	private int SortByPriority(ShowPopupMessage a, ShowPopupMessage b){
		return b.Data.Priority.CompareTo (a.Data.Priority);
	}
	#endregion
	
	#region PopupMessaging

	/// <summary>
	/// Only direct children are searched, and the first child with the type wins; that component
	/// must implement INotification.
	/// </summary>
	public void BuildFrontendPopup(Type type, IEnumerable<NotificationButton> buttons, INotificationData data) {
		//iterate the direct children
		foreach(Transform child in transform) {
			//get the component of the given type
			Component popupComponent = child.GetComponent (type);
			if (popupComponent != null) {
				//cache the active popup
				_activePopup = child.gameObject;
				_activePopupType = type;
				//delay a little bit so that the marryup animals will be closed before animation starts
				StartCoroutine (ShowActivePopup (popupComponent, buttons, data, ((INotification)popupComponent).Delay));
				break;
			}
		}
	}

	System.Collections.IEnumerator ShowActivePopup(Component mm, IEnumerable<NotificationButton> buttons, INotificationData data, float delay){
		yield return new WaitForSeconds (delay);
		mm.gameObject.SetActive (true);

		INotification multi = (INotification)mm;
		// Buttons are added before the data, so ProcessData runs after the buttons are created.
		multi.AddButtons(buttons);
		multi.SetData(data);
		ShowOverlay ();
	}

	private Dictionary<string, object> BuildDictionaryFromParams(params object[] data) {
		Dictionary<string, object> dataDic = new Dictionary<string, object>();
		// Reads alternating keys and values: ("a", 1, "b", 2) maps a to 1 and b to 2.
		for (int i = 0; i < data.Length; i+=2) {
			dataDic.Add(data[i].ToString(), data[i+1]);
		}
		return dataDic;
	}

	private void ShowOverlay() {
		if (_activePopup != null) {
			ModalOverlay.gameObject.SetActive(true);
		}
		else {
			HideOverlay();
		}
	}

	private void HideOverlay() {
		ModalOverlay.gameObject.SetActive(false);
	}
#endregion
}
