// Stand-in for UnityEngine.Camera: renders nothing; maps screen/viewport/world through its transform (orthographic by default here).
using System;
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The first enabled camera on an active object (no tags here).
        public static Camera main
        {
            get { return Array.Find(FindObjectsOfType<Camera>(), c => c.enabled); }
        }

        public bool orthographic { get; set; } = true;
        public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }
        // Layers the camera sees, one bit per layer: every layer unless set.
        public int cullingMask { get; set; } = -1;

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

        private Vector3 Position { get { return transform != null ? transform.position : Vector3.zero; } }
        private Quaternion Rotation { get { return transform != null ? transform.rotation : Quaternion.identity; } }

        // Half height of the view at distance z in front of the camera.
        private float HalfHeight(float z)
        {
            return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Quaternion rot = Rotation;
            float h = HalfHeight(position.z);
            return Position
                + rot * Vector3.right * ((position.x - 0.5f) * 2f * h * aspect)
                + rot * Vector3.up * ((position.y - 0.5f) * 2f * h)
                + rot * Vector3.forward * position.z;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Quaternion inv = Quaternion.Inverse(Rotation);
            Vector3 local = inv * (position - Position);
            float h = HalfHeight(local.z);
            if (h == 0f) h = 1E-06f;
            return new Vector3(local.x / (2f * h * aspect) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Math.Max(1, pixelWidth), position.y / Math.Max(1, pixelHeight), position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        // Starts on the near plane; orthographic rays all point along the camera's forward axis.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? Rotation * Vector3.forward : near - Position;
            return new Ray(near, dir);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
