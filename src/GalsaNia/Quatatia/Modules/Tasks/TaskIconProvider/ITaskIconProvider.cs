/*
 * Supplies a Unity sprite to use as a task's icon.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider
{
    public interface ITaskIconProvider
    {
        Sprite GetIcon();
    }
}
