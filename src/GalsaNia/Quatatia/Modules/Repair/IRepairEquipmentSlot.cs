/*
 * A repair slot holding one piece of equipment, with an id, a settable lock flag and a settable
 * set of product categories.
 */
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Repair
{
  public interface IRepairEquipmentSlot
  {
    IEquipment Equipment { get; set; }
    MongoId Id { get; }
    bool Locked { get; set; }
    IEnumerable<ProductCategory> Categories { get; set; }
  }
}
