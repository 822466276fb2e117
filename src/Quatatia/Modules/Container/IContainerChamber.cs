/*
 * Declares the chamber types and a chamber contract whose JSON is handled by
 * VOContainerChamberConverter, because Newtonsoft cannot create an interface instance by itself.
 */
namespace Quatatia.Modules.Container {
  using Newtonsoft.Json;



  public enum ContainerChamberType {
    DecoStorage,
    Highscores,
    Paintings
  }


  [JsonConverter(typeof(VOContainerChamberConverter))]
  public interface IContainerChamber {
    string Id { get; set; }
    string ContainerInstanceId { get; set; }
    ContainerChamberType Type { get; set; }
  }
}
