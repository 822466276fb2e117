using System.Collections.Generic;

namespace JsonWorkaround
{
    /// <summary>
    /// A JSON array read as its elements in order.
    /// </summary>
    public class JsonArray : List<object>
    {
    }
}
