/*
 * Carries the container and the chosen chamber into a chamber window; DecoStorageChamberWindow
 * casts Chamber to VODecoStorageChamber and gets the chamber module from Container's owner.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace Quatatia.Modules.Container.ui
{
    /**
	 * The WindowAction Object for the interaction.
	 */
    public class ChamberWindowAction : BaseWindowAction
    {
        public ContainerModule Container;
        public IContainerChamber Chamber;
        
        public ChamberWindowAction(ContainerModule container, IContainerChamber chamber)
        {
            Container = container;
            Chamber = chamber;
        }
    }
}
