/*
 * Displays one seed entry in the field menu and acts as a drag source for planting it. Assigning
 * SeedInfo redraws the entry: a null seed hides it, otherwise it shows the image, the count in
 * stock and the growth time. A seed above the player's evo level is greyed out with an overlay and
 * cannot be clicked or dragged.
 */
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Quatatia.Modules.Items.Products;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Agriculture.Scripts
{
    public class SeedViewModel : MonoBehaviour, IDragObjectDataProvider
    {
        public CanvasGroup CanvasGroup;
        public ProductImage ProductImage;
        public Text CountLabel;
        public Text TimeLabel;
        public Image Overlay;
        public Text LevelText;

        ISeedInfo _seedInfo;

        public ISeedInfo SeedInfo
        {
            get { return _seedInfo; }
            set
            {
                _seedInfo = value;
                // Every assignment redraws, so ProductManager and EvoLevelProvider must already be
                // set before a non-null seed is assigned.
                Refresh();
            }
        }

        public IProductManager ProductManager { get; set; }

        public IEvoLevelProvider EvoLevelProvider { get; set; }

        void Refresh()
        {
            if (SeedInfo == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            ProductImage.Product = SeedInfo.ProductTemplate;

            var productCount = ProductManager.GetProductCount(SeedInfo.ProductTemplate.Id.Value);

            CountLabel.text = productCount + "x";
            TimeLabel.text = DateUtils.timeSpanString(SeedInfo.GrowthDuration, false);

            // Unlocked when the seed's level is at or below the player's. For example, a seed at
            // level 3 with the player at 5 takes this branch.
            if (SeedInfo.ProductTemplate.EvoLevel <= EvoLevelProvider.EvoLevel.Level)
            {
                CanvasGroup.blocksRaycasts = true;
                Overlay.gameObject.SetActive(false);
                return;
            }

            // Blocking raycasts off stops input reaching the entry. For example, a seed at level 7
            // with the player at 5 shows "7" on the overlay.
            CanvasGroup.blocksRaycasts = false;
            Overlay.gameObject.SetActive(true);
            LevelText.text = SeedInfo.ProductTemplate.EvoLevel.ToString();
        }

        #region DragDrop

        /// <summary>
        /// The drag members read SeedInfo.ProductTemplate, so they rely on a seed being assigned,
        /// which is the only state in which the entry is active.
        /// </summary>
        public Sprite Sprite { get { return ProductUtils.GetProductImageSprite(SeedInfo.ProductTemplate); } }
        public object DragSource { get { return SeedInfo; } }
        public Transform DragObjectPosition { get { return transform; } }

        public DragDropControle DragControle
        {
            get
            {
                return new DragDropControle(SeedInfo)
                {
                    ShouldScrollAtBorder = false
                };
            }
        }

        #endregion
    }
}
