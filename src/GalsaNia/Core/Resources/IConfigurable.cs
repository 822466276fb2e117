/*
 * Receives a configuration to read its settings from.
 */
namespace GalsaNia.Core.Resources
{
    public interface IConfigurable
    {
        void Configure(IConfig config);
    }
}
