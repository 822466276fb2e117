/*
 * Contract for running and stopping Unity-style coroutines given as IEnumerator instances.
 */
using System.Collections;

namespace GalsaNia.Core.Util
{
    public interface ICoroutineStarter
    {
        void StartCoroutine(IEnumerator coroutine);

        void StopCoroutine(IEnumerator coroutine);
    }
}
