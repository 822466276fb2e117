/*
 * Unity component that tags a bindable view object with a construction category.
 */
using GalsaNia.Core.DataBinding;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Construction.Scripts {
	public class CategoryComponent : MonoBehaviour, IViewModel {
		public ConstructionCategory Category;
	}
}
