// Runner API of the Unity stand-in (not Unity API): drives frames, engine messages, coroutines, Invoke timers and deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class FrameLoop
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeTimer> invokes = new List<InvokeTimer>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static bool inEndOfFrame;

        private class InvokeTimer
        {
            public MonoBehaviour owner;
            public string method;
            public float time, repeat;
            public bool done;
        }

        // Called by Application.LoadLevel*(name): lets the runner build the objects of a level.
        public static Action<string> LevelLoader { get; set; }

        // Runs one frame: Start (first frame of a behaviour), FixedUpdate, Update, LateUpdate, coroutines,
        // Invoke timers, end-of-frame coroutines, then objects whose Destroy is due.
        public static void Tick(float deltaTime)
        {
            Time.Advance(deltaTime);
            var snapshot = behaviours.ToArray();
            foreach (var b in snapshot)
            {
                if (!b._live || b._started || b._destroyed) continue;
                b._started = true;
                var m = FindMethod(b.GetType(), "Start", 0);
                var routine = m == null ? null : InvokeMethod(m, b, null) as IEnumerator;
                if (routine != null) StartCoroutine(b, routine, null);
            }
            // FixedUpdate runs exactly once per Tick, whatever deltaTime is; Unity runs it on a
            // fixed timestep, so it can run zero, one or several times in a frame.
            foreach (var name in new[] { "FixedUpdate", "Update", "LateUpdate" })
                foreach (var b in snapshot)
                    if (b._live && b._started && !b._destroyed) Send(b, name);
            // Coroutines waiting on null, WaitForSeconds, WWW or another coroutine resume here,
            // after LateUpdate; Unity resumes them after Update and before LateUpdate.
            ResumeCoroutines(false);
            RunInvokes();
            inEndOfFrame = true;
            ResumeCoroutines(true);
            inEndOfFrame = false;
            ProcessDestroy();
        }

        public static void ApplicationPause(bool paused) { SendToActive("OnApplicationPause", paused); }

        public static void ApplicationFocus(bool focused) { SendToActive("OnApplicationFocus", focused); }

        // Destroys all objects and clears coroutines, timers, Time, PlayerPrefs and the log callback.
        public static void Reset()
        {
            foreach (var go in gameObjects.ToArray())
                if (go.transform._parent == null) DestroyNow(go);
            gameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            LevelLoader = null;
            Time.Reset();
            PlayerPrefs.DeleteAll();
            Application.Reset();
        }

        private static void SendToActive(string message, bool value)
        {
            foreach (var b in behaviours.ToArray())
                if (!b._destroyed && b.gameObject.activeInHierarchy) Send(b, message, value);
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Length == argc) { found = m; break; }
            methods[key] = found;
            return found;
        }

        internal static object InvokeMethod(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static void Send(Component target, string name)
        {
            var m = FindMethod(target.GetType(), name, 0);
            if (m != null) InvokeMethod(m, target, null);
        }

        // Calls a one-argument method (or, failing that, a parameterless one) named name.
        internal static void Send(Component target, string name, object value)
        {
            var type = target.GetType();
            var m = FindMethod(type, name, value == null ? 0 : 1) ?? FindMethod(type, name, value == null ? 1 : 0);
            if (m != null) InvokeMethod(m, target, m.GetParameters().Length == 0 ? null : new[] { value });
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new ArgumentNullException("routine");
            if (owner._destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.owner._destroyed) { c.done = true; return; }
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                c.waitFor = y;
                c.resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds) c.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
                if (y is WaitForEndOfFrame && !inEndOfFrame) c.resumeFrame = Time.frameCount;
                return;
            }
        }

        private static bool CanResume(Coroutine c, bool endOfFrame)
        {
            var y = c.waitFor;
            if (y is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= c.resumeFrame;
            if (endOfFrame || Time.frameCount < c.resumeFrame) return false;
            if (y is WaitForSeconds) return Time.time >= c.resumeTime;
            if (y is Coroutine) return ((Coroutine)y).done;
            if (y is WWW) return ((WWW)y).isDone;
            if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
            return true;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
                if (!c.done && CanResume(c, endOfFrame)) Step(c);
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(Behaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in coroutines)
                if (ReferenceEquals(c.owner, owner) && (match == null || match(c))) c.done = true;
        }

        // ---- Invoke timers ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeTimer { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (var t in invokes)
                if (ReferenceEquals(t.owner, owner) && (method == null || t.method == method)) t.done = true;
        }

        private static void RunInvokes()
        {
            foreach (var t in invokes.ToArray())
            {
                if (t.done || t.owner._destroyed) { t.done = true; continue; }
                if (Time.time < t.time) continue;
                if (t.repeat > 0f) t.time += t.repeat; else t.done = true;
                Send(t.owner, t.method);
            }
            invokes.RemoveAll(t => t.done);
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void ProcessDestroy()
        {
            while (true)
            {
                var due = pendingDestroy.FindAll(p => p.Value <= Time.time);
                if (due.Count == 0) return;
                pendingDestroy.RemoveAll(p => p.Value <= Time.time);
                foreach (var p in due) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            var go = obj as GameObject;
            var comp = obj as Component;
            if (go != null) DestroyGameObject(go);
            else if (comp is Transform) Debug.LogWarning("Destroying the transform component is not allowed.");
            else if (comp != null) DestroyComponent(comp);
            else obj._destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go._destroyed) return;
            var comps = go._components.ToArray();
            for (int i = comps.Length - 1; i >= 0; i--)
                if (!(comps[i] is Transform)) DestroyComponent(comps[i]);
            foreach (var child in go.transform._children.ToArray()) DestroyGameObject(child.gameObject);
            go.transform.SetParentRaw(null);
            go.transform._destroyed = true;
            go._destroyed = true;
            gameObjects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            var b = c as Behaviour;
            if (b != null)
            {
                if (b._live) { b._live = false; Send(b, "OnDisable"); }
                if (b._awoken) Send(b, "OnDestroy");
                StopCoroutines(b, null);
            }
            c._destroyed = true;
            c.gameObject._components.Remove(c);
            if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
        }

        internal static List<Object> FindObjects(Type type, bool includeInactive)
        {
            var list = new List<Object>();
            foreach (var go in gameObjects)
            {
                if (go._destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go._components)
                    if (!c._destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list;
        }
    }
}
