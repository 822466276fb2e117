using System;

namespace Alvario.Various
{
    /// <summary>
    /// A key with an object, serializable so lists of pairs can be set in the inspector.
    /// </summary>
    [Serializable]
    public class StringObjectPair<T>
    {
        public string Key;
        public T Obj;
    }
}
