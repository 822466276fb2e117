/*
 * Carries the container whose chambers ContainerWindow lists; DecoStorageChamberWindow's back
 * button creates one to return to that list.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace Quatatia.Modules.Container.ui
{
    /**
	 * The WindowAction Object for the ContainerWindow.
	 */
    public class ContainerWindowAction : BaseWindowAction
    {
        public ContainerModule Container;
        
        public ContainerWindowAction(ContainerModule container)
        {
            this.Container = container;
        }
    }
}
