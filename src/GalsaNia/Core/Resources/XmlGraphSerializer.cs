/*
 * Wraps an XmlElement as an IGraphSerializer. Every child it returns is a new wrapper around an
 * element of the same XmlDocument, so writes through any wrapper change that shared document.
 * Paths passed to the child lookups are XPath expressions evaluated relative to this element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GalsaNia.Core.Resources
{
    public class XmlGraphSerializer : IGraphSerializer
    {
        private readonly XmlElement _element;

        public XmlGraphSerializer(XmlElement element)
        {
            _element = element;
        }

        public string Name
        {
            get { return _element.Name; }
        }

        public string Text
        {
            // InnerText joins the text of all descendants, and setting it replaces every child
            // node with one text node.
            get { return _element.InnerText; }
            set { _element.InnerText = value; }
        }

        public bool HasAttribute(string name)
        {
            return _element.HasAttribute(name);
        }

        public string GetAttribute(string name, string defaultValue)
        {
            // The default applies only when the attribute is absent, so an attribute that is
            // present but empty returns its own value.
            return _element.HasAttribute(name) ? _element.GetAttribute(name) : defaultValue;
        }

        public IGraphSerializer GetChildNode(string path)
        {
            // Only the first match is used. A match that is not an element, such as an attribute
            // or a text node, gives null.
            var child = _element.SelectSingleNode(path) as XmlElement;
            return child != null ? new XmlGraphSerializer(child) : null;
        }

        public IEnumerable<IGraphSerializer> GetChildNodes(string path)
        {
            // ToList takes a snapshot, so children added later through CreateChildNode do not
            // appear in a list already returned.
            return _element.SelectNodes(path).OfType<XmlElement>()
                .Select(child => (IGraphSerializer)new XmlGraphSerializer(child))
                .ToList();
        }

        public IGraphSerializer CreateChildNode(string name)
        {
            // The element is created through the owner document so it can be appended here, and it
            // goes after the existing children.
            var child = _element.OwnerDocument.CreateElement(name);
            _element.AppendChild(child);
            return new XmlGraphSerializer(child);
        }
    }
}
