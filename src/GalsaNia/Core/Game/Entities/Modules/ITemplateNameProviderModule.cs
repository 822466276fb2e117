/*
 * Exposes the template name an entity was built from and its type.
 */
namespace GalsaNia.Core.Game.Entities.Modules
{
    public interface ITemplateNameProviderModule
    {
        string TemplateName { get; }

        GameEntityType GameEntityType { get; }
    }
}
