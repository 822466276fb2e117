/// <summary>
/// How modal a window is: fully modal, non-modal, or allowing resource or warehouse use.
/// </summary>
public enum WindowMode
{
    FullyModal,
    RessourcesUsable,
    NonModal,
    WarehouseUsable
}
