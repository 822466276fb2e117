/*
 * Kinds of tutorial condition, covering windows, popups, pins, story tasks, products, food,
 * employees, families, inventory and energy. The members have no explicit values, so each value is
 * its position counting from 0, and inserting a member shifts every value after it.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
  public enum TutorialConditionType
  {
    WindowClosed,           // makes only sense as optional
    WindowOpened,
    PopupClosed,
    PopupOpened,
    TutorialButtonClicked,
    PinClicked,
    StoryTaskActive,
    StoryTaskDone,
    CollectProduct,
    HaveProduct,
    OpenWarehouse,
    ConvertFood,
    TutorialFinished,
    SelectEmployee,
    AssignEmployee,
    EntityInPark,
    PinVisible,
    Equip,
    NotEnoughEnergy,
    BuyInventorySlot,
    SelectFamily,
    StartFamily,
    AssignToLivingPlace,
    OpenInventory,
    CollectDecoReward,
    ChargeExtensionBuilding,
    WorkingOptionsVisible,
    HaveUnassignedEmployee,
    HaveFood,
    AddSeed,
    EntityClicked,
    EnergyMode,
    UsedEnergy,
  }
}
