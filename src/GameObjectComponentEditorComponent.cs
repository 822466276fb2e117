/*
 * Writes a game component definition and its child visual-object editors into XML. ApplyTo sets id
 * and type, then ApplyVisualObjects matches visualobject child elements to
 * VisualObjectEditorComponent children by id. It reuses leftover elements for unmatched
 * components, creates elements when none remain, and removes those still unused.
 * SearchGameComponentElement finds a gamecomponent element with a given id.
 */
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using GalsaNia.Quatatia.Park;
using UnityEngine;

public class GameObjectComponentEditorComponent : MonoBehaviour
{
  private GameObjectComponentDefinition _subject;

  public GameObjectComponentDefinition Subject { set { _subject = value; } }

  public string Type { get { return _subject.type; } set { _subject.type = value; } }
  public string Id { get { return _subject.id; } }

  public void Save()
  {
  }

    private void ApplyTo(XmlElement element)
    {
        element.SetAttribute("id", Id);
        element.SetAttribute("type", Type);
        ApplyVisualObjects(element);
    }

    private void ApplyVisualObjects(XmlElement element)
    {
        // Tag names are compared case-insensitively.
        var nodes = new List<XmlElement>(element.ChildNodes.OfType<XmlElement>().Where(each => each.Name.ToUpperInvariant() == "VISUALOBJECT"));

        var newNodes = new List<XmlElement>();
        var visualObjectEditorComponents = this.transform.GetComponentsInChildren<VisualObjectEditorComponent>();
        // Keyed by editor component; two XML elements with the same id map to the same component
        // and make ToDictionary throw on the duplicate key.
        var pairing = nodes.Where(each => visualObjectEditorComponents.Any(eachComponent => eachComponent.Id == each.GetAttribute("id"))).ToDictionary(eachXmlElement => visualObjectEditorComponents.FirstOrDefault(each => each.Id == eachXmlElement.GetAttribute("id")));

        // What remains are elements with no matching component, kept for reuse.
        nodes.RemoveAll(pairing.ContainsValue);

        foreach (var eachComponent in visualObjectEditorComponents.Where(each => !pairing.ContainsKey(each)).ToArray())
        {
            XmlElement node;

            // Leftover elements are reused in document order, and the component's ApplyTo
            // overwrites their old id.
            if (nodes.Any())
            {
                node = nodes.First();
                nodes.RemoveAt(0);
            }
            else
            {
                node = (XmlElement)element.AppendChild(element.OwnerDocument.CreateElement("visualobject"));
                newNodes.Add(node);
            }

            pairing.Add(eachComponent, node);
        }

        foreach (var pair in visualObjectEditorComponents)
        {
            pair.ApplyTo(pairing[pair]);
        }


        // The new nodes are already children; appending them again moves them to the end.
        foreach (var node in newNodes)
            element.AppendChild(node);

        // Elements still unpaired are deleted from the XML.
        foreach (var node in nodes)
            element.RemoveChild(node);
    }

    private XmlElement SearchGameComponentElement(XmlElement element, string id)
    {
        // Depth-first search that checks the element itself before its children in order, and
        // returns null when nothing matches.
        if (element.Name.ToUpperInvariant() == "GAMECOMPONENT" && element.GetAttribute("id") == id)
            return element;
        else
            return element.ChildNodes.OfType<XmlElement>().Select(each => SearchGameComponentElement(each, id)).FirstOrDefault(each => each != null);
    }
}
