/*
 * Lists three reasons a production start can fail: warehouse quantity, quantity, or building.
 */
namespace GalsaNia.Quatatia.Modules.Items.Production.DataTransfer
{
  public enum StartProductionErrorReason
  {
    Invalid_Warehouse_Quantity,
    Invalid_Quantity,
    Invalid_Building
  }
}
