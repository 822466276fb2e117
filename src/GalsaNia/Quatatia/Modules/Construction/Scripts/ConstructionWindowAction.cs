/*
 * Carries the arguments for opening the construction window: a plan id to preselect, and a
 * category (Building by default) that is used when that id matches no plan.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Construction.Scripts
{
    public class ConstructionWindowAction : BaseWindowAction
    {
        public string SelectedPlan { get; private set; }
		public ConstructionCategory Category { get; private set; }

        public ConstructionWindowAction(string selectedPlan, ConstructionCategory category = ConstructionCategory.Building)
        {
            SelectedPlan = selectedPlan;
			Category = category;
        }
    }
}
