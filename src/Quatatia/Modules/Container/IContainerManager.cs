/*
 * Container manager contract covering container templates, chamber unlock checks, chamber template
 * lookup by id or by type, moving decorations between park and cave, and a usability check per
 * container id. DecoInCave takes a park DecorationDataProvider and returns a VOChamberDeco, and
 * DecoInPark goes the other way.
 */
namespace Quatatia.Modules.Container {
  using System.Collections.Generic;
  using GalsaNia.Quatatia.Modules.Decoration;

  public interface IContainerManager {
    IEnumerable<VOContainerTemplate> ContainerTemplates { get; }

    /// <summary>
    /// One overload takes a chamber template directly, and the other takes a container plus a
    /// template id.
    /// </summary>
    bool ChamberUnlockable(IContainerChamberTemplate template);
    bool ChamberUnlockable(VOContainer container, string templateId);
    List<IContainerChamberTemplate> GetChamberTemplates(string containerId);
    IContainerChamberTemplate GetChamberTemplate(string containerId, string templateId);
    IContainerChamberTemplate GetChamberTemplate(string containerId, ContainerChamberType type);

    void MoveDecoToPark(string decorationId, ContainerModule container);

    void MoveDecoToCave(DecorationDataProvider parkDeco);

    VOChamberDeco DecoInCave(DecorationDataProvider parkDeco);

    DecorationDataProvider DecoInPark(VOChamberDeco chamberDeco);
    
    bool ContainerUsable(string containerId);
  }
}
