/*
 * Generic receiver of a window action, constrained to BaseWindowAction subtypes.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Windows
{
    public interface IWindowActionProvider<WindowActionType> where WindowActionType: BaseWindowAction
    {
        void SetWindowAction(WindowActionType action);
    }

}
