/*
 * Shows one ProductUserCount, a product with a required Count and a chosen UserCount, as a UI row
 * with count text, product image, info icon and valid or invalid backgrounds. Assigning
 * ProductCount and calling UpdateUserCount both end in Refresh, which rebuilds the shown parts
 * from the current values and hides the object when there is no count. A UserCount at or above
 * Count is treated as valid, both for Id and for the backgrounds.
 */
namespace GalsaNia.Quatatia.Modules.Items.Products.Scripts
{
    using System;
    using UnityEngine;

    public class ProductQuantity : UnityEngine.MonoBehaviour
    {
        public UnityEngine.UI.Text Count;
        public ProductImage Image;
        public UnityEngine.UI.Image Background;
        public UnityEngine.UI.Image CheckValid;
        public UnityEngine.UI.Image ValidBackground;
        public UnityEngine.UI.Image InvalidBackground;
        public UnityEngine.UI.Image ImgInfo;
        public bool HighlightValidCount = true;
        public bool ShowUserCount = true;



        private ProductUserCount _productCount;

        /// <summary>
        /// Classifies the current count: null gives "empty", UserCount 3 against Count 5 gives
        /// "invalid", and 5 or more against 5 gives "valid".
        /// </summary>
        public string Id { get
            {
                return ProductCount != null ? (ProductCount.UserCount >= ProductCount.Count ? "valid" : "invalid") : "empty";
            }
        }

        public ProductUserCount ProductCount
        {
            get
            {
                return _productCount;
            }
            set
            {
                _productCount = value;
                Refresh();
            }
        }

        /// <summary>
        /// Accepts only 1 through Count; 0, negatives or values above Count leave the count
        /// unchanged and skip the refresh.
        /// </summary>
        public void UpdateUserCount(int count)
        {
            if (count > 0 && count <= _productCount.Count)
            {
                _productCount.UserCount = count;
                Refresh();
            }
        }

        protected virtual void Refresh()
        {
            if (ProductCount == null)
            {
                gameObject.SetActiveWithCheck(false);
                return;
            }
            gameObject.SetActiveWithCheck(true);

            if (Count != null)
            {
                if (ShowUserCount)
                {
                    // The user count is capped for display, so UserCount 8 with Count 5 shows
                    // "5/5", while Id and the backgrounds still use the uncapped value.
                    Count.text = Math.Min(ProductCount.UserCount, ProductCount.Count) + "/" + ProductCount.Count;
                }
                else
                {
                    Count.text = ProductCount.Count + "x";
                }
            }
            // An unlock text overrides whatever count text was set above; Count is
            // null-checked here, like the block before.
            if (Count != null && _productCount.UnlockableProductText != null)
            {
                Count.text = _productCount.UnlockableProductText;
            }


            if (Image != null) Image.Product = ProductCount.Product;

            // When highlighting, exactly one background is active, chosen by the same UserCount >=
            // Count test as Id; with highlighting off both are hidden.
            if (HighlightValidCount)
            {
                if (ValidBackground != null) ValidBackground.gameObject.SetActiveWithCheck(ProductCount.UserCount >= ProductCount.Count);
                if (InvalidBackground != null) InvalidBackground.gameObject.SetActiveWithCheck(ProductCount.UserCount < ProductCount.Count);
            }
            else
            {
                if (ValidBackground != null) ValidBackground.gameObject.SetActiveWithCheck(false);
                if (InvalidBackground != null) InvalidBackground.gameObject.SetActiveWithCheck(false);
            }

            if (ImgInfo != null)
            {
                ImgInfo.gameObject.SetActive(ProductCount.Product != null && !String.IsNullOrEmpty(ProductCount.Product.DescriptionTranslation));
            }
        }

        public void ShowBackground(bool doShow)
        {
            if (Background != null)
            {
                Background.gameObject.SetActive(doShow);
            }
        }
    }
}
