using System;
using System.Xml;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Parses XML text into a serializer rooted at its document element. The root element must
    /// carry the expected name, or a FormatException is thrown. Malformed XML fails earlier, in
    /// LoadXml.
    /// </summary>
    public class XmlGraphSerializerFactory : IGraphSerializerFactory
    {
        // data is XML text whose root element is named rootName.
        public IGraphSerializer CreateSerializer(string rootName, string data)
        {
            var document = new XmlDocument();
            // Removes leading U+FEFF byte order marks, so text read with the mark still parses.
            document.LoadXml(data.TrimStart('\uFEFF'));

            var root = document.DocumentElement;
            // The name comparison is case-sensitive, so a root named Manifest does not match
            // manifest.
            if (root.Name != rootName)
            {
                throw new FormatException("Expected the root element <" + rootName + ">, found <" + root.Name + ">");
            }

            return new XmlGraphSerializer(root);
        }
    }
}
