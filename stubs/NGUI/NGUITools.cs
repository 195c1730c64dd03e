// Stand-in for NGUI's helpers NGUITools, NGUIMath and RealTime.
using UnityEngine;

public static class NGUITools
{
    /// <summary>A new empty child with a reset local transform.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        Attach(parent, go);
        return go;
    }

    /// <summary>A copy of the prefab as a child with a reset local transform, keeping the prefab's name.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate<GameObject>(prefab);
        if (go != null)
        {
            go.name = prefab.name;
            Attach(parent, go);
        }
        return go;
    }

    private static void Attach(GameObject parent, GameObject go)
    {
        if (parent == null) return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    /// <summary>Destroys the object; a GameObject is first taken out of its parent so child lists no longer see it.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        Object.Destroy(obj);
    }

    /// <summary>Adds (or resizes) a BoxCollider covering the object's widgets.</summary>
    public static void AddWidgetCollider(GameObject go)
    {
        if (go == null) return;
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null) box = go.AddComponent<BoxCollider>();
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
        box.center = b.center;
        box.size = new Vector3(b.size.x, b.size.y, 0f);
    }

    public static bool GetActive(Behaviour mb)
    {
        return mb != null && mb.enabled && mb.gameObject != null && mb.gameObject.activeInHierarchy;
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    public static void SetActive(GameObject go, bool state, bool compatibilityMode)
    {
        if (go != null) go.SetActive(state);
    }

    /// <summary>The first T on the object or one of its parents.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        T comp = go.GetComponent<T>();
        Transform t = go.transform.parent;
        while (t != null && comp == null)
        {
            comp = t.gameObject.GetComponent<T>();
            t = t.parent;
        }
        return comp;
    }

    public static T FindInParents<T>(Transform trans) where T : Component
    {
        if (trans == null) return null;
        return FindInParents<T>(trans.gameObject);
    }

    /// <summary>The first enabled camera whose culling mask includes the layer, or null when no camera sees it.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        return System.Array.Find(Object.FindObjectsOfType<Camera>(), c => c.enabled && (c.cullingMask & mask) != 0);
    }

    /// <summary>Widgets do not cache their panel in the stand-in, so there is nothing to update.</summary>
    public static void MarkParentAsChanged(GameObject go) { }
}

public static class NGUIMath
{
    /// <summary>Bounds of all active widgets under trans (itself included), in trans's local space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        if (trans == null) return new Bounds(Vector3.zero, Vector3.zero);
        UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
        bool found = false;
        Bounds b = new Bounds(Vector3.zero, Vector3.zero);
        foreach (UIWidget w in widgets)
        {
            if (!w.enabled) continue;
            foreach (Vector3 corner in w.worldCorners)
            {
                Vector3 v = trans.InverseTransformPoint(corner);
                if (!found)
                {
                    b = new Bounds(v, Vector3.zero);
                    found = true;
                }
                else b.Encapsulate(v);
            }
        }
        return b;
    }

    /// <summary>Pivot as fractions of the size: x 0 left .. 1 right, y 0 bottom .. 1 top.</summary>
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        float x = 0.5f, y = 0.5f;
        if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.BottomLeft) x = 0f;
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) x = 1f;
        if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) y = 1f;
        else if (pv == UIWidget.Pivot.BottomLeft || pv == UIWidget.Pivot.Bottom || pv == UIWidget.Pivot.BottomRight) y = 0f;
        return new Vector2(x, y);
    }
}

public class RealTime : MonoBehaviour
{
    /// <summary>The stand-in has no separate real-time clock; this is the frame's delta time.</summary>
    public static float deltaTime { get { return Time.deltaTime; } }
}
