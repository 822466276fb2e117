using System.Collections.Generic;

namespace JsonWorkaround
{
    /// <summary>
    /// A JSON object read as its members by name.
    /// </summary>
    public class JsonObject : Dictionary<string, object>
    {
    }
}
