/*
 * Generic lookup keyed by type argument: HasExtensionData<T> tests for the data and
 * GetExtensionData<T> returns it.
 */
namespace GalsaNia.Quatatia.ValueObjects.ExtensionData {
  public interface IExtensionDataProvider {
    bool HasExtensionData<T>();

    T GetExtensionData<T>();
  }
}
