// Stand-in for UnityEngine.Coroutine: a running coroutine handle (the scheduler lives in FrameLoop).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int resumeFrame;
        internal float resumeTime;
        internal bool done;

        internal Coroutine() { }
    }
}
