/*
 * Level loader whose Load returns an IEnumerator, so it can run as a coroutine.
 */
using System.Collections;

namespace GalsaNia.Scripts
{
    public interface ILevelLoader
    {
        IEnumerator Load(string level);

        void Clear();
    }
}
