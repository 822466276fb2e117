/*
 * Tile wrapper that switches between an occupied and an empty look. It forwards its
 * ShopItemWrapper to the two child view models.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Shop.Scripts
{
    public class ShopItemWrapperViewModel : MonoBehaviour
    {
        public GameObject OccupiedState;
        public GameObject EmptyState;

        public ShopItemViewModel ItemViewModel;
        public ShopConstructionViewModel ConstructionPlanVM;

        private ShopItemWrapper _data;

        public ShopItemWrapper Data
        {
            get { return _data; }
            set
            {
                _data = value;
                Refresh();
            }
        }

        /// <summary>
        /// Both children are always assigned. A wrapper usually carries one of the two, so the
        /// other child gets null and hides itself. Null data clears both children and shows
        /// EmptyState instead.
        /// </summary>
        private void Refresh()
        {
            if (_data != null)
            {
                OccupiedState.SetActive(true);
                EmptyState.SetActive(false);

                ConstructionPlanVM.Plan = _data.ConstructionPlan;
                ItemViewModel.Item = _data.Item;
            }
            else
            {
                OccupiedState.SetActive(false);
                EmptyState.SetActive(true);

                ConstructionPlanVM.Plan = null;
                ItemViewModel.Item = null;
            }
        }
    }
}
