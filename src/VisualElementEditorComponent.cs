/*
 * Exposes a visual element definition's offsets, scale, suffix, type and cell for editing and
 * writes them into XML. Changing offsets or scale refreshes the VisualElementComponent on the same
 * object so the view follows. ApplyTo puts the cell on the element itself and the visual
 * attributes on one child whose tag is a known type, recreating that child when the type changed.
 * Gizmo drawing delegates to the parent entity editor, then marks this element's cell in red.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Park;
using UnityEngine;

public class VisualElementEditorComponent : MonoBehaviour
{
  private VisualElementDefinition _subject;

  public VisualElementDefinition Subject {  set { _subject = value; } }

  public float XOffset { get { return _subject.offsetX; } set { _subject.offsetX = value; RefreshComponent(); } }
  public float YOffset { get { return _subject.offsetY; } set { _subject.offsetY = value; RefreshComponent(); } }
  public float Scale { get { return _subject.scale; } set { _subject.scale = value; RefreshComponent(); } }

  /// <summary>
  /// A null suffix reads as empty, which ApplyTo treats as having no suffix.
  /// </summary>
  public string Suffix { get { return _subject.suffix ?? string.Empty; } set { _subject.suffix = value; } }
  public string Type { get { return _subject.type; } set { _subject.type = value; } }
  public Cell Cell { get { return _subject.cell; } set { _subject.cell = value; } }

  private void RefreshComponent()
  {
    // Requires a VisualElementComponent on the same object.
    transform.GetComponent<VisualElementComponent>().Refresh();
  }


  private static readonly string[] _types = new[]
  {
    "image",
    "movieclip",
    "prefab",
    "colored"
  };

  public static IEnumerable<string> Types
  {
    get { return _types; }
  }

  public void ApplyTo(XmlElement element)
  {
    element.SetAttribute("cellX", Cell.X.ToString(CultureInfo.InvariantCulture));
    element.SetAttribute("cellY", Cell.Y.ToString(CultureInfo.InvariantCulture));
    // Takes the first child whose tag is one of the known types (case-sensitive), or else appends
    // a new child of the current Type.
    var node = element.ChildNodes.OfType<XmlElement>().FirstOrDefault(each => _types.Contains(each.Name)) ?? (XmlElement)element.AppendChild(element.OwnerDocument.CreateElement(Type));
    // When the type changed, the old child is dropped and a fresh one is prepended, so attributes
    // of the old child are not carried over.
    if (node.Name != Type)
    {
      element.RemoveChild(node);
      node = (XmlElement)element.PrependChild(element.OwnerDocument.CreateElement(Type));
    }

    // Scale 1 is left out as the default; the exact float comparison means 1.0001 is still
    // written.
    if (Scale == 1)
      node.RemoveAttribute("scale");
    else
      node.SetAttribute("scale", Scale.ToString(CultureInfo.InvariantCulture));

    if (Suffix == string.Empty)
      node.RemoveAttribute("suffix");
    else
      node.SetAttribute("suffix", Suffix);

    node.SetAttribute("offsetX", XOffset.ToString(CultureInfo.InvariantCulture));
    node.SetAttribute("offsetY", YOffset.ToString(CultureInfo.InvariantCulture));
  }

  public void Save()
  {
    var gameObjectComponentEditorComponent = this.transform.GetComponentInParents<GameObjectComponentEditorComponent>();
    gameObjectComponentEditorComponent.Save();
  }

    public void OnDrawGizmosSelected()
    {
        GameEntityEditorComponent gameComponentEditorComponent = this.transform.GetComponentInParents<GameEntityEditorComponent>();
        if (null == gameComponentEditorComponent) return;
        // Redraws the entity's cells so they stay visible while a child element is selected.
        gameComponentEditorComponent.OnDrawGizmosSelected();
        var dockCell = gameComponentEditorComponent.Position;
        var visualObjectEditorComponent = this.transform.GetComponentInParents<VisualObjectEditorComponent>();
        var offset = visualObjectEditorComponent.GetLocalOffset();
        // Cell is dock cell plus visual-object offset plus element cell: dock (10,5), offset
        // (1,-2) and element (0,1) give (11,4).
        var cell = Cell.GetCell(offset.X + dockCell.X + _subject.cell.X, offset.Y + dockCell.Y + _subject.cell.Y, 0);
        var color = new Color(1, 0, 0, 0.5f);
        cell.DrawGizmo(color, true);
    }
}
