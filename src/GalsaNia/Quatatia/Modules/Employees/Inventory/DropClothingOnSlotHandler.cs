/*
 * Drop target for an inventory slot that accepts clothing, or dye when the slot holds
 * non-accessory equipment. Each drop goes to a bubbling action with the slot and the product as
 * arguments: clothing goes to the inherited Action and dye to ColorAction.
 */
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Clothing;
using GalsaNia.Quatatia.Modules.Items.Dye;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.DragDrop;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using GalsaNia.Scripts.DI;
using GalsaNia.Scripts.UI;

namespace GalsaNia.Quatatia.Modules.Employees.Inventory
{
  public class DropClothingOnSlotHandler : DropProductHandler
  {

    public InventorySlotViewModel SlotViewModel;

    public BubblingAction ColorAction;

    protected override bool MayDrop(IUserProduct product)
    {
      // A missing view model or a locked slot refuses every product.
      if (SlotViewModel == null || SlotViewModel.Slot.Locked)
      {
        return false;
      }

      return this.IsCloth(product) || (this.IsDye(product) && SlotViewModel.Slot.Equipment != null && !this.IsAccessory(SlotViewModel.Slot.Equipment));
    }

    private bool IsCloth(IUserProduct product)
    {
      if (product.ProductTemplate.HasExtensionData<IEquipmentTemplate>())
      {
        // A product counts as clothing only when its equipment extension itself carries a clothing
        // extension.
        return product.ProductTemplate.GetExtensionData<IEquipmentTemplate>().HasExtensionData<IClothingTemplate>();
      }

      return false;
    }

    private bool IsAccessory(IEquipment equipment)
    {
      if (equipment.Template.HasExtensionData<IClothingTemplate>() && equipment.Template.GetExtensionData<IClothingTemplate>().ClothingType == ClothingType.Accessory)
      {
        return true;
      }

      return false;
    }

    private bool IsDye(IUserProduct product)
    {
      return product.ProductTemplate.HasExtensionData<IDyeTemplate>();
    }

    protected override void InternalDrop(PointerEventData data, IUserProduct product)
    {
      // Both checks run independently, so a product that is both clothing and dye invokes both
      // actions; a null action makes its branch a no-op.
      if (IsCloth(product) && Action != null)
      {
        Action.Invoke(Action.functionName, new object[] { SlotViewModel.Slot, product });
      }

      if (IsDye(product) && ColorAction != null)
      {
        ColorAction.Invoke(ColorAction.functionName, new object[] { SlotViewModel.Slot, product });
      }
    }
  }
}
