/*
 * Two account kinds: default or portal.
 */
namespace GalsaNia.Quatatia.Modules.Settings
{
  public enum AccountType
  {
        Default,
        Portal
  }
}
