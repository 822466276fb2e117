/*
 * Declares no members, so it only tags the types that implement it.
 */
namespace GalsaNia.Quatatia.ValueObjects.ExtensionData
{
    public interface IExtensionData
    {
    }
}
