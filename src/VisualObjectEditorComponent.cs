/*
 * Writes a visual object definition's id and its child element editors into an XML element. When
 * the number of element children equals the number of VisualElementEditorComponent children, they
 * are updated in place, paired by order. Otherwise all element children are removed and rebuilt in
 * component order. GetLocalOffset turns the transform's local position into the cell offset used
 * by element gizmos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Park;
using UnityEngine;

public class VisualObjectEditorComponent : MonoBehaviour
{
    private VisualObjectDefinition _subject;

    public VisualObjectDefinition Subject { set { _subject = value; } }

    public string Id { get { return _subject.id; } set { _subject.id = value; } }

    public void ApplyTo(XmlElement element)
    {
        element.SetAttribute("id", Id);
        ApplyVisualElements(element);
    }

    private void ApplyVisualElements(XmlElement element)
    {
        var nodes = element.ChildNodes.OfType<XmlElement>().Where(IsElementNode).ToList();
        var elements = transform.GetComponentsInChildren<VisualElementEditorComponent>().ToList();

        if (elements.Count == nodes.Count)
        {
            // Pairing is by position only, so reordering components in the hierarchy rewrites the
            // nodes in the new order.
            RenewElements(nodes, elements);
        }
        else
        {
            RecreateElements(element, elements);
        }
    }

    private void RecreateElements(XmlElement element, List<VisualElementEditorComponent> elements)
    {
        // The list is copied before removal so the live ChildNodes collection is not changed
        // during the loop; children with other tags stay.
        foreach (var each in element.ChildNodes.OfType<XmlElement>().Where(IsElementNode).ToArray())
        {
            element.RemoveChild(each);
        }

        foreach (var eachElement in elements)
        {
            // New nodes go after any remaining children that have other tags.
            var node = (XmlElement)element.AppendChild(element.OwnerDocument.CreateElement("element"));
            eachElement.ApplyTo(node);
        }
    }

    private void RenewElements(List<XmlElement> nodes, List<VisualElementEditorComponent> elemenmts)
    {
        if (nodes.Count != elemenmts.Count)
        {
            // Pairing by index requires equal counts.
            throw new ArgumentException();
        }

        for (int i = 0; i < elemenmts.Count; i++)
        {
            elemenmts[i].ApplyTo(nodes[i]);
        }
    }

    private static bool IsElementNode(XmlElement each)
    {
        return each.Name.ToUpperInvariant() == "ELEMENT";
    }

    public void Save()
    {
        var gameObjectComponentEditorComponent = this.transform.GetComponentInParents<GameObjectComponentEditorComponent>();
        gameObjectComponentEditorComponent.Save();
    }

    public Cell GetLocalOffset()
    {
        // X rounds to the cell X and negated Z gives Y; local (2.4, 0, 3.6) becomes (2, -4).
        return Cell.GetCell(Mathf.RoundToInt(transform.localPosition.x), -Mathf.RoundToInt(transform.localPosition.z), 0);
    }
}
