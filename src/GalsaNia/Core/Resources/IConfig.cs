/*
 * Returns the configured string value for the key p.
 */
namespace GalsaNia.Core.Resources
{
    public interface IConfig
    {
        string GetValue(string p);
    }
}
