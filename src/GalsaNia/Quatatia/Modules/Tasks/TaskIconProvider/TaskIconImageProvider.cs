/*
 * Supplies a task icon by name: the name is stored at construction, and each GetIcon call looks
 * the sprite up through IconUtils.
 */
using GalsaNia.Quatatia.Helper;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider
{
    public class TaskIconImageProvider : ITaskIconProvider
    {
        private string _iconName;

        public TaskIconImageProvider(string iconName)
        {
            _iconName = iconName;
        }

        public Sprite GetIcon()
        {
            return IconUtils.GetIcon(_iconName);
        }
    }
}
