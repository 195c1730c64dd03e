// Stand-in for UnityEngine.Object: base of engine objects, with Unity's destroyed-equals-null rule.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId;
        internal int _instanceId = Interlocked.Increment(ref s_nextId);
        internal bool _destroyed;

        public virtual string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return _instanceId; }

        private static bool IsNull(Object o) { return (object)o == null || o._destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override int GetHashCode() { return _instanceId; }

        public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            FrameLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            FrameLoop.DestroyNow(obj);
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            var all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }

        public static Object[] FindObjectsOfType(Type type) { return FrameLoop.FindObjects(type, false).ToArray(); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject;
            var comp = original as Component;
            if (go == null && comp == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy._instanceId = Interlocked.Increment(ref s_nextId);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(go ?? comp.gameObject, null, map);
            root.name = root.name + "(Clone)";
            foreach (var pair in map)
            {
                var c = pair.Value as Component;
                if (c != null && !(c is Transform)) RemapFields(c, map);
            }
            root.UpdateActiveState();
            return go != null ? root : map[comp];
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src, parent);
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (var c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                // Every field is copied here, including private fields without SerializeField, and
                // script fields that point into the copied tree are redirected below; Unity's
                // Instantiate copies only serialized fields, so in Unity the other fields start at
                // their initial values.
                var copy = (Component)c.MemberwiseClone();
                copy._instanceId = Interlocked.Increment(ref s_nextId);
                copy.gameObject = dst;
                copy.OnCloned();
                var b = copy as Behaviour;
                if (b != null) { b._awoken = false; b._live = false; b._started = false; }
                map[c] = copy;
                dst.Attach(copy);
            }
            foreach (var child in src.transform._children.ToArray())
                if (!child._destroyed) CloneTree(child.gameObject, dst.transform, map);
            return dst;
        }

        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        private static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            FieldInfo[] fields;
            if (!s_fields.TryGetValue(c.GetType(), out fields))
            {
                var list = new List<FieldInfo>();
                // Only the scripts' own fields: the stand-in's components keep their fields as copied.
                for (var t = c.GetType(); t != null && t.Namespace != "UnityEngine"; t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                s_fields[c.GetType()] = fields = list.ToArray();
            }
            foreach (var f in fields)
            {
                if (f.FieldType.IsValueType || f.FieldType == typeof(string)) continue;
                var v = f.GetValue(c);
                if (v == null) continue;
                var r = Remap(v, map);
                if (!ReferenceEquals(r, v)) f.SetValue(c, r);
            }
        }

        private static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object, mapped;
            if (o != null) return map.TryGetValue(o, out mapped) ? mapped : v;
            var type = v.GetType();
            if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType()))
            {
                var a = (Array)((Array)v).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) l.Add(e == null ? null : Remap(e, map));
                return l;
            }
            // Any other reference, such as an int array, a dictionary or a list of plain objects,
            // stays shared by the original and the copy; Unity gives the copy's serialized arrays
            // and lists their own storage.
            return v;
        }
    }
}
