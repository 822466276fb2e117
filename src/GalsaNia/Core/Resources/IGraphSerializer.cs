using System.Collections.Generic;

namespace GalsaNia.Core.Resources
{
    public interface IGraphSerializer
    {
        string Name { get; }

        string Text { get; set; }

        bool HasAttribute(string name);

        string GetAttribute(string name, string defaultValue);

        // path: child names separated by '/', "*" for any child; null when there is none.
        IGraphSerializer GetChildNode(string path);

        IEnumerable<IGraphSerializer> GetChildNodes(string path);

        IGraphSerializer CreateChildNode(string name);
    }
}
