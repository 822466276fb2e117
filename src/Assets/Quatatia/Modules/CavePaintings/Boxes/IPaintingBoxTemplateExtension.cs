/*
 * A marker interface that adds no members to IExtensionData.
 */
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace Assets.Quatatia.Modules.CavePaintings.Boxes
{
    public interface IPaintingBoxTemplateExtension : IExtensionData
    {
    }
}
