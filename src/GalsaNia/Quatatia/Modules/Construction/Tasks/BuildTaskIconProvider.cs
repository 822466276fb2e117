/*
 * Resolves a task's object id to a construction icon. Ids that already contain "construction" are
 * kept. Otherwise the prefix before the first "_" is swapped for "construction"; for example,
 * "shop_12" becomes "construction_12". GetIcon then loads that sprite through
 * VOConstructionPlan.GetIcon, which falls back to a default icon.
 */
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;

using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Construction.Tasks
{
    public class BuildTaskIconProvider : ITaskIconProvider
    {
        public BuildTaskIconProvider(string objectId)
        {
            if (objectId.Contains("construction"))
            {
                _constructionId = objectId;
            }

            else
            {
                // If there is no "_", or it comes first, the id is used as it is.
                var seperatorPosition = objectId.IndexOf("_");
                // A position of 0 or -1 means there is no prefix to swap.
                _constructionId = seperatorPosition > 0
                    ? objectId.Replace(objectId.Substring(0, seperatorPosition), "construction")
                    : objectId;
            }
        }

        public Sprite GetIcon()
        {
            return VOConstructionPlan.GetIcon(_constructionId);
        }

        private string _constructionId;
    }
}
