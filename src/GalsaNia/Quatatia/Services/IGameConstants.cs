/*
 * Initializable lookup of float numbers by string key, with HasNumber to test a key first.
 */
namespace GalsaNia.Quatatia.Services {
  using Core.Application;
  
  
  public interface IGameConstants :  IInitializable {
    float GetNumber(string key);
    bool HasNumber(string key);
  }
}
