using System.Collections;

namespace GalsaNia.Core.Service
{
    /// <summary>
    /// Runs coroutines for objects that are not MonoBehaviours.
    /// </summary>
    public interface ICoroutineStarter
    {
        void StartCoroutine(IEnumerator coroutine);
    }
}
