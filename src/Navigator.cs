/*
 * Shows and hides UI windows kept as children of this object in response to Navigate messages from
 * the message bus, and toggles a modal overlay whose depth depends on the window mode. The pending
 * request is held in _toNavigate. Showing activates the child that carries the requested type and
 * deactivates every other child. If no child matches, the scene named after the type is loaded
 * additively, its windows are moved here inactive and the request is replayed. Show and close
 * publish window messages and set the static IsWindowOpen flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Navigator.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine;

public class Navigator : MonoBehaviour {
	
	/// <summary>
	/// Static, so it reflects the last show or close across all Navigator instances.
	/// </summary>
	public static bool IsWindowOpen { get; private set; }
	/// <summary>
	/// The request being served. It is cleared once a matching child is found, and if it is still
	/// set after the scan it triggers a scene load.
	/// </summary>
	private Navigate _toNavigate;

	/// <summary>
	/// Once CloseWindow sees this many children or more, it destroys the first child.
	/// </summary>
	public const int MAX_WINDOWS_IN_CACHE = 4;
	public UIPanel ModalOverlay;

    private IMessageBus _bus;

	/// <summary>
	/// Subscribes in Awake, so the message bus service must be registered before this object wakes.
	/// </summary>
	private void Awake() 
	{
	    _bus = ServiceLocator.Instance.GetService<IMessageBus>();
        _bus.Subscribe<Navigate>(handleNavigation);
        _bus.Subscribe<ToggleOverlayMessage>(toggleOverlay);
	}

    private void toggleOverlay(ToggleOverlayMessage msg)
    {
        ModalOverlay.gameObject.SetActive(msg.ShowOverlay);

        // Modal puts the overlay at depth 5 and RessourcesUsable at 4; any other mode keeps the
        // current depth, while visibility still follows ShowOverlay.
        if (msg.ModalityMode==WindowMode.Modal)
        {
	          ModalOverlay.depth = 5;
        }
        else if (msg.ModalityMode == WindowMode.RessourcesUsable)
        {
            ModalOverlay.depth = 4;
        }

    }

    /// <summary>
    /// The loaded scene must have an active root named after the level, since GameObject.Find skips
    /// inactive objects. Its BaseWindow children, inactive ones included, are reparented here and
    /// hidden before the root is destroyed.
    /// </summary>
    IEnumerator LoadLevel(string level)
    {
        AsyncOperation async = Application.LoadLevelAdditiveAsync(level);
        yield return async;


        GameObject allWindowsInScene = GameObject.Find(level);

        BaseWindow[] windows = allWindowsInScene.GetComponentsInChildren<BaseWindow>(true );

       
        
        foreach (BaseWindow window in windows)
        {
              window.gameObject.transform.parent = this.transform;
              window.gameObject.SetActive(false);                        
        }
        Destroy(allWindowsInScene);

        // Replays the pending request now that the window exists as a child.
        LevelLoaded(level);

    }

    private void LevelLoaded(string level)
    {
        if (_toNavigate != null)
        {
            handleNavigation(_toNavigate);
        }
    }

    private void handleNavigation(Navigate navigateTarget)
    {
        // Stored first because ShowWindow and CloseWindow find the child by
        // _toNavigate.ScreenType, not by their windowType argument.
        _toNavigate = navigateTarget;

        switch (navigateTarget.Action)
        {
            case NavigateAction.Show:                
                ShowWindow(navigateTarget.ScreenType, navigateTarget.Mode, navigateTarget.WindowAction, navigateTarget.ShowFadeIn);
                break;
            case NavigateAction.Close:
                CloseWindow(navigateTarget.ScreenType);
                break;
        }
    }

    void ShowWindow(Type windowType, WindowMode mode, BaseWindowAction windowAction, bool showFadeIn)
	{
        foreach (Transform child in this.transform)
        {
            Component comp = null;
            if(_toNavigate != null)
            {
                comp = child.GetComponent(_toNavigate.ScreenType);    
            }
           
            if (comp != null)
            {
                _toNavigate = null;
                var baseWindow = child.GetComponent<BaseWindow>();

                baseWindow.ShowFadeIn = showFadeIn;

                var alpha = child.GetComponent<AnimatedAlpha>();
               

                // Alpha starts at 0 only when fading in a window that was hidden; an already
                // visible window shows at full alpha. The child needs an AnimatedAlpha component.
                if (showFadeIn  && !child.gameObject.activeSelf)
                {
                    alpha.alpha = 0f;
                }
                else
                {
                    alpha.alpha = 1f;
                }

                // Only windows that implement IWindowActionProvider receive the window action.
                if (baseWindow is IWindowActionProvider)
                {
                    (baseWindow as IWindowActionProvider).SetWindowAction(windowAction);
                }


                child.gameObject.SetActive(true);

                _bus.Publish(new WindowOpenedMessage(this, windowType));

            }
            else
            {
                child.gameObject.SetActive(false);
            }
        }
        
       

        // No child matched, so the scene named after the type is loaded; the overlay and
        // IsWindowOpen are then set by the replayed call.
        if (_toNavigate != null)
        {
            StartCoroutine(LoadLevel(_toNavigate.ScreenType.Name));
            return;
           
        }

        if (mode == WindowMode.Modal)
        {
            this.ModalOverlay.gameObject.SetActive(true);
            this.ModalOverlay.depth = 5;
        }
        else if (mode == WindowMode.RessourcesUsable)
        {
            this.ModalOverlay.gameObject.SetActive(true);
            this.ModalOverlay.depth = 4;
        }
        else
        {
            this.ModalOverlay.gameObject.SetActive(false);
        }

        IsWindowOpen = true;
	    

    }

    void CloseWindow(Type windowType)
    {
        // The overlay is hidden before the window is searched for, whatever its mode.
        ModalOverlay.gameObject.SetActive(false);

        foreach (Transform child in this.transform)
        {
            // Uses _toNavigate, which handleNavigation sets, so a close must arrive through a
            // Navigate message.
            Component comp = child.GetComponent(_toNavigate.ScreenType);

            if (comp != null)
            {
                _toNavigate = null;
                child.gameObject.SetActive(false);
                
                _bus.Publish(new WindowClosedMessage(this, windowType));
                // Stops at the first match. The cache check below runs whether or not a window was
                // found and removes the first child in hierarchy order, which can be any cached
                // window.
                break;
            }
        }

        //memory limit
        if (this.transform.childCount >= MAX_WINDOWS_IN_CACHE)
        {
            //remove first window
            Destroy(this.transform.GetChild(0).gameObject);
        }


        IsWindowOpen = false;
    }


}
