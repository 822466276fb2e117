using UnityEngine;

namespace GalsaNia.Core.DataBinding
{
    // Sits on a UI element (a button of a list row, ...) and finds the view model the element shows.
    public class Binder : MonoBehaviour
    {
        // The nearest view model on this object or above it; null when there is none.
        public IViewModel GetViewModel()
        {
            return GetComponentInParent<IViewModel>(true);
        }
    }
}
