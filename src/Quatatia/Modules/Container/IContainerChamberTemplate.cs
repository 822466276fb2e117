/*
 * Chamber template contract with an id, type, minimum level and locked flag;
 * VOContainerChamberTemplateConverter handles its Newtonsoft JSON conversion.
 */
namespace Quatatia.Modules.Container {
  using Newtonsoft.Json;



  [JsonConverter(typeof(VOContainerChamberTemplateConverter))]
  public interface IContainerChamberTemplate {
    string Id { get; set; }

    ContainerChamberType Type { get; set; }

    int MinEvoLevel { get; set; }

    bool Locked { get; set; }
  }
}
