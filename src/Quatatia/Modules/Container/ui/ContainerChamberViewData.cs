/*
 * One chamber tile in ContainerWindow: its id and whether it is unlocked, can be unlocked or needs
 * attention.
 */
namespace Quatatia.Modules.Container.ui
{
    public class ContainerChamberViewData
    {
        public string ChamberId;
        public bool ActionRequired;
        public bool IsUnlocked;
        public bool Unlockable;
        public int MinEvolevel;
    }
}
