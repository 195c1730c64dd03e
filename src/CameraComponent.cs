using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pinch zoom on devices and mouse-wheel zoom in the editor, both blocked while any
/// ZoomBlockingObjects entry is active.
/// </summary>
public class CameraComponent : MonoBehaviour
{
    public const float MinOrthographicSize = 8f;
    public const float MaxOrthographicSize = 20f;
    /// <summary>
    /// Negative so scrolling the wheel forward shrinks the view size, which zooms in.
    /// </summary>
    private const float MouseWheelModificator = -100f;

    public Camera mainCamera;
    public float orthoZoomSpeed;
    public float perspectiveZoomSpeed;
    public bool ignoreZoomResctriction;

    /// <summary>
    /// If any of these objects is active in hierarchy, the camera zoom will not be responding to zoom gestures
    /// </summary>
    public List<GameObject> ZoomBlockingObjects;

    private void Awake()
    {
        if (mainCamera.isOrthoGraphic)
            mainCamera.orthographicSize = MinOrthographicSize;
    }

    private void Update()
    {
        updateCamera();
    }

    private void updateCamera()
    {
        // on mouse wheel
        if (Application.isEditor)
        {
            if (!ZoomBlockingObjects.Any(g => g.activeInHierarchy))
            {
                ZoomCamera(Input.GetAxis("Mouse ScrollWheel") * MouseWheelModificator);
            }
        }

        // on multitouch
        if (Input.touchCount > 0)
        {
            Touch touchZero = Input.GetTouch(0);

            // Only an exact two-finger touch zooms; one or three touches are ignored.
            if (Input.touchCount == 2)
            {
                if (!ZoomBlockingObjects.Any(g => g.activeInHierarchy))
                {
                    // get second touch
                    Touch touchOne = Input.GetTouch(1);

                    // Find the position in the previous frame of each touch.
                    Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                    Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                    // Find the magnitude of the vector (the distance) between the touches in each frame.
                    float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                    float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                    // Find the difference in the distances between each frame.
                    float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                    // Positive when the fingers move closer, which enlarges the view, so the view
                    // zooms out.
                    ZoomCamera(deltaMagnitudeDiff);
                }
            }
        }
    }

    private void ZoomCamera(float deltaMagnitudeDiff)
    {
        if (mainCamera.isOrthoGraphic)
        {
            // zoom by changing camera size
            mainCamera.orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;
            // ignoreZoomResctriction lifts the 8..20 limit for orthographic cameras only; field of
            // view is always clamped.
            if (!ignoreZoomResctriction)
                mainCamera.orthographicSize = Mathf.Clamp(mainCamera.orthographicSize, MinOrthographicSize, MaxOrthographicSize);
        }
        else
        {
            // zoom by changing field of view
            mainCamera.fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed;
            // Keeps the field of view inside the open range 0..180 degrees.
            mainCamera.fieldOfView = Mathf.Clamp(mainCamera.fieldOfView, 0.1f, 179.9f);
        }
    }

    /// <summary>
    /// Relative zoom factor: size 10 gives 1, size 20 gives 0.5, size 8 gives 1.25.
    /// </summary>
    public float Zoom
    {
      get
      {
        return 10 / this.mainCamera.orthographicSize;
      }
    }
}
