// Stand-in for UnityEngine.MonoBehaviour: script base with coroutines and Invoke (messages are called by FrameLoop).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return FrameLoop.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = FrameLoop.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)FrameLoop.InvokeMethod(m, this, m.GetParameters().Length == 0 ? null : new[] { value });
            return routine == null ? null : FrameLoop.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName) { FrameLoop.StopCoroutines(this, c => c.methodName == methodName); }
        public void StopCoroutine(IEnumerator routine) { FrameLoop.StopCoroutines(this, c => c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { FrameLoop.StopCoroutines(this, c => c == routine); }
        public void StopAllCoroutines() { FrameLoop.StopCoroutines(this, null); }

        public void Invoke(string methodName, float time) { FrameLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { FrameLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { FrameLoop.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { FrameLoop.CancelInvokes(this, methodName); }
    }
}
