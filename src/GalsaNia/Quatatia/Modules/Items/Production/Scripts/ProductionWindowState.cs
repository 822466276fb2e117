/*
 * The two modes a production window can be in: selection or upgrade.
 */
namespace GalsaNia.Quatatia.Modules.Items.Production.Scripts
{
  public enum ProductionWindowState
  {
    Selection,
    Upgrade
  }
}
