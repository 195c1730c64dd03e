// Stand-in for UnityEngine.GameObject: a named node holding components, with active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        private bool _activeSelf = true;

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public bool isStatic { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            FrameLoop.gameObjects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        // Clone constructor used by Instantiate: copies plain state, components are attached by the caller.
        internal GameObject(GameObject src, Transform parent)
        {
            name = src.name;
            layer = src.layer;
            isStatic = src.isStatic;
            hideFlags = src.hideFlags;
            _activeSelf = src._activeSelf;
            transform = new Transform();
            Attach(transform);
            transform.localPosition = src.transform.localPosition;
            transform.localRotation = src.transform.localRotation;
            transform.localScale = src.transform.localScale;
            if (parent != null) transform.SetParentRaw(parent);
            FrameLoop.gameObjects.Add(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            _components.Add(c);
            if (c is MonoBehaviour) FrameLoop.behaviours.Add((MonoBehaviour)c);
        }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t._parent)
                    if (!t.gameObject._activeSelf || t.gameObject._destroyed) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) UpdateActiveState();
        }

        internal void UpdateActiveState()
        {
            foreach (var c in _components.ToArray())
                if (c is Behaviour) ((Behaviour)c).Refresh();
            foreach (var child in transform._children.ToArray())
                child.gameObject.UpdateActiveState();
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        /// <summary>
        /// The body is empty, so nothing is sampled; Unity evaluates the clip at the given time and
        /// applies the pose to this object.
        /// </summary>
        public void SampleAnimation(AnimationClip clip, float time) { }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            // Only m_Type0 is read, so only the first type named by the attribute is added; Unity
            // adds every type the attribute lists, up to three.
            foreach (RequireComponent attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (attr.m_Type0 != null && GetComponent(attr.m_Type0) == null) AddComponent(attr.m_Type0);
            Attach(c);
            if (c is Behaviour) ((Behaviour)c).Refresh();
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }

        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t._parent)
            {
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(this, typeof(T), includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, Type type, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go._components)
                if (!c._destroyed && type.IsInstanceOfType(c)) list.Add((T)(object)c);
            foreach (var child in go.transform._children)
                CollectInChildren(child.gameObject, type, includeInactive, list);
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var path = name.TrimStart('/');
            var slash = path.IndexOf('/');
            var first = slash < 0 ? path : path.Substring(0, slash);
            foreach (var go in FrameLoop.gameObjects.ToArray())
            {
                if (go._destroyed || go.name != first || !go.activeInHierarchy) continue;
                if (name.StartsWith("/") && go.transform._parent != null) continue;
                if (slash < 0) return go;
                var t = go.transform.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        /// <summary>
        /// A name that no MonoBehaviour has is skipped silently; Unity's default RequireReceiver
        /// option logs an error when nothing receives the message.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in _components.ToArray())
                if (c is MonoBehaviour && !c._destroyed) FrameLoop.Send(c, methodName, value);
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null); }

        public void BroadcastMessage(string methodName, object value)
        {
            SendMessage(methodName, value);
            foreach (var child in transform._children.ToArray()) child.gameObject.BroadcastMessage(methodName, value);
        }

        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null); }

        public void SendMessageUpwards(string methodName, object value)
        {
            for (var t = transform; t != null; t = t._parent) t.gameObject.SendMessage(methodName, value);
        }
    }
}
