/*
 * Pins a UI element to a point in the game world. Each LateUpdate projects GetWorldPosition
 * through the game camera, disables or enables all child widgets when the point leaves or enters
 * the view, and moves the object to the matching UI-camera position plus a scaled offset.
 * Subclasses supply the point, offset and scale; Focus publishes the point on the message bus.
 */
using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

public class MoveToGameObject : MonoBehaviour {
    public Camera GameCam;
    public Camera UICam;
    public int ManualOffsetX = 0;
    public int ManualOffsetY = 0;
    public bool mVisible = true;

    private Vector3 mPos;
    protected UIWidget[] _widgets;

    public bool DoKeepInBounds = false;
    public float BoundsXBorder;
    public float BoundsYBorder;

    public void Awake()
    {
        _widgets = gameObject.GetComponentsInChildren<UIWidget>();
        OnAwake();
    }

    protected virtual void OnAwake() { }

    protected virtual Vector3 GetWorldPosition()
    {
        return Vector3.zero;
    }

    protected virtual Vector2 GetScreenSpaceOffset()
    {
        return new Vector2(ManualOffsetX, ManualOffsetY);
    }

    public void Focus()
    {
        ServiceLocator.Instance.GetService<IMessageBus>().Publish(new FocusTransformMessage(GetWorldPosition (), this));
    }

    public virtual void LateUpdate() {
        mPos = GameCam.WorldToViewportPoint (GetWorldPosition ());

        // The point counts as visible only when it is in front of the camera (z > 0) and strictly
        // inside the 0..1 viewport range on both axes.
        bool visible = 
            mPos.z > 0 &&
            mPos.x > 0 && mPos.x < 1 
            && mPos.y > 0 && mPos.y < 1;

        if (mVisible != visible) {
			mVisible = visible;
			
			// Widgets are collected again, inactive ones included, so children added after Awake
			// are toggled as well.
			_widgets = gameObject.GetComponentsInChildren<UIWidget>(true);
			foreach(UIWidget w in _widgets){
				w.enabled = mVisible;
			}
        }

        if (mVisible) {
			Vector2 offsets = GetScreenSpaceOffset () * Scale;
			
			mPos = UICam.ViewportToWorldPoint(mPos);
			mPos.z = 0;
			
			if (transform.position != mPos)
			{
				transform.position = mPos;
				// The offset is added in local units after the world position is set; e.g. an
				// offset of (10, 0) with Scale 2 moves the element 20 units to the right.
				transform.localPosition = new Vector3(transform.localPosition.x + offsets.x, transform.localPosition.y + offsets.y, transform.localPosition.z);
			}
	        
			Vector3 newScale = new Vector3(Scale, Scale, Scale);
			if (newScale != transform.localScale) {
				transform.localScale = newScale;
			}
		}
        
		if(DoKeepInBounds){
			KeepInBounds();
		}

    }
	
	/// <summary>
	/// The limits are half the parent widget's size around the parent's origin; when the widget's
	/// corners plus the border pass them, the position is pushed back, and nothing happens if this
	/// object or its parent has no widget.
	/// </summary>
	public void KeepInBounds(){
		UIWidget panelWidget = transform.parent.GetComponent<UIWidget>();
		UIWidget widget = GetComponent<UIWidget>();
		if(widget == null || panelWidget == null){
				return;
		}
		Vector2 offsets = GetScreenSpaceOffset () * Scale;
		
		float screenWidth = panelWidget.width / 2;
		float screenHeight = panelWidget.height / 2;
		
		Vector3 pos = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
		
		Vector3[] corners = widget.localCorners;
		
		
		//X axe	
		if(transform.localPosition.x + corners[3].x + Mathf.Abs(BoundsXBorder) > screenWidth){	
			pos.x -= corners[0].x + Mathf.Abs (offsets.x);
			pos.x -= corners[3].x + Mathf.Abs (offsets.x);
		}
		
		if(transform.localPosition.x + corners[0].x - Mathf.Abs(BoundsXBorder) < -screenWidth){
			pos.x += Mathf.Abs (offsets.x) - corners[3].x;
			pos.x += Mathf.Abs (corners[0].x) + Mathf.Abs (offsets.x);
		}
		
		//Y axe
		if(transform.localPosition.y + corners[0].y - Mathf.Abs(BoundsYBorder) < -screenHeight){
			pos.y += corners[0].y + Mathf.Abs (offsets.y);
			pos.y += corners[1].y + Mathf.Abs (offsets.y);
		}
		
		if(transform.localPosition.y + corners[1].y + Mathf.Abs(BoundsYBorder) > screenHeight){
			pos.y -= Mathf.Abs (offsets.y) + corners[0].y;
			pos.y -= corners[1].y + Mathf.Abs (offsets.y);
		}
		
		transform.localPosition = pos;
	} 
	
	protected virtual float Scale { get { return 1.0f; } }

}
