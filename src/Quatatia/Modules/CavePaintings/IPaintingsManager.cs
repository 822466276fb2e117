/*
 * Paintings manager contract over allowed themes, painting boxes, painting templates, user
 * paintings and part templates. Three of the list queries come in an unfiltered form and a form
 * filtered by PaintingThemes. The mutating calls add boxes to the warehouse, attach parts to
 * paintings, and recycle or remove a box. GetThemeColor maps a theme to a UnityEngine Color.
 */
namespace Quatatia.Modules.CavePaintings {
  using System.Collections.Generic;
  using Boxes;
  using Paintings;
  using PaintingParts;
  using Container;
  using UnityEngine;

  public interface IPaintingsManager {
    IEnumerable<PaintingThemes> GetAllowedThemes();
    
    VOPaintingsChamber PaintingsChamber { get; }

    List<VOPaintingBox> GetPaintingBoxes();
    List<VOPaintingBox> GetPaintingBoxesForTheme(PaintingThemes theme);

    List<VOPaintingTemplate> GetPaintingTemplates();
    List<VOPaintingTemplate> GetPaintingTemplates(PaintingThemes theme);
    VOPaintingTemplate GetPaintingTemplate(string paintingId);

    List<VOPainting> GetUserPaintings();
    List<VOPainting> GetUserPaintings(PaintingThemes theme);
    VOPainting GetUserPainting(string paintingId);
    /// <summary>
    /// Looks up a painting template by part id, while GetPaintingTemplate looks one up by painting
    /// id.
    /// </summary>
    VOPaintingTemplate GetPaintingTemplateForPart(string PartId);
    
    VOPaintingPartTemplate GetPartTemplate(string partId);
    bool PartUsable(string partId);
    
    void AddPaintingBoxToWarehouse(VOPaintingBox paintingBox);
    /// <summary>
    /// This overload takes a painting box id together with the part id, and the one below takes
    /// only the part id.
    /// </summary>
    void AddPaintingPartToPainting(string paintingBoxId, string partId);
    void AddPaintingPartToPainting(string partId);
    void RecyclePaintingBox(string paintingBoxId, string partId);
    void RemovePaintingBox(string paintingBoxId, string paintingPartId);
    
    Color GetThemeColor(PaintingThemes theme);

  }
}
