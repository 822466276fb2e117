/*
 * Shows one upgrade stage in a time-challenge list: the stage label, the products the stage needs
 * next to the user's current counts, and the stage's rewards. Assigning Data triggers Refresh,
 * which builds two list providers and feeds them, and the providers call UpdateResource and
 * UpdateReward to bind each row. IsUnlocked, IsDone and UpgradeTemplate are read only inside
 * Refresh, so they must be set before Data for the view to show them.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using GalsaNia.Quatatia.Modules.Upgrades;
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Quatatia.Modules.TimeChallenge
{
    internal class StageRewardViewModel : MonoBehaviour
    {
        public Text StageText;

        public RectTransform ResourcesNeededRoot;

        public RectTransform RewardsRoot;
        public RewardViewModel RewardPrefab;

        public ListConfig ResourcesListConfig;
        public ListConfig RewardsListConfig;

        /// <summary>
        /// Instantiated once for each required product of a locked stage, in place of the resource
        /// rows.
        /// </summary>
        public GameObject NotUnlockedPrefab;
        public GameObject IsDoneCheckMark;

        private ListProvider<ProductUserCount, ProductQuantity> _resourcesContentProvider;
        private ListProvider<VOReward, RewardViewModel> _rewardContentProvider;

        private Alvario.Stonies.Modules.TimeChallenge.StageReward _data;
        private bool _isUnlocked;
        private bool _isDone;
        /// <summary>
        /// Placeholders made by the previous Refresh; the next Refresh destroys and clears them, so
        /// repeated refreshes don't stack them.
        /// </summary>
        private readonly List<GameObject> _placeholders = new List<GameObject>();

        public Alvario.Stonies.Modules.TimeChallenge.StageReward Data
        {
            get { return _data; }
            set
            {
                _data = value;
                Refresh();
            }
        }

        /// <summary>
        /// Setting this alone redraws nothing; it takes effect on the next Data assignment.
        /// </summary>
        public bool IsUnlocked
        {
            get { return _isUnlocked; }
            set
            {
                _isUnlocked = value;
            }
        }

        public bool IsDone
        {
            get { return _isDone; }
            set { _isDone = value; }
        }

        public VOUpgradeTemplate UpgradeTemplate { get; set; }

        private void Refresh()
        {
            // Both providers are created on the first Refresh and reused, so later refreshes only
            // swap their data.
            if (_resourcesContentProvider == null)
            {
                _resourcesContentProvider =
                    new ListProvider<ProductUserCount, ProductQuantity>(ResourcesListConfig)
                        { UpdateDelegate = UpdateResource };
            }

            if (_rewardContentProvider == null)
            {
                _rewardContentProvider =
                    new ListProvider<VOReward, RewardViewModel>(RewardsListConfig)
                        { UpdateDelegate = UpdateReward };
            }

            var manager = ServiceLocator.Instance.GetService<IProductManager>();

            // Concatenating with an empty string turns the stage into label text; a null
            // UpgradeStage shows as an empty label rather than throwing.
            StageText.text = _data.UpgradeStage + string.Empty;

            foreach (GameObject placeholder in _placeholders)
                Destroy(placeholder);
            _placeholders.Clear();

            var puc = new List<ProductUserCount>();
            // UpgradeTemplate must be set before this runs. For an unlocked stage that needs 3 of
            // one product and 5 of another, two rows are built, each pairing the required Amount
            // with the user's current count from the product manager.
            foreach (VOProductEntry requiredProduct in UpgradeTemplate.RequiredProducts)
            {
                if (IsUnlocked)
                    puc.Add(new ProductUserCount
                    {
                        Product = manager.GetTemplate(requiredProduct.ProductId),
                        UserCount = manager.GetProductCount(requiredProduct.ProductId),
                        Count = requiredProduct.Amount
                    });
            }

            // Locked stages get an empty resource list; the placeholders are added after it is
            // rebuilt, so the rebuild cannot remove them.
            _resourcesContentProvider.UpdateData(puc);
            if (!IsUnlocked)
                foreach (VOProductEntry requiredProduct in UpgradeTemplate.RequiredProducts)
                    _placeholders.Add(Instantiate(NotUnlockedPrefab, ResourcesListConfig.transform, false));

            _rewardContentProvider.UpdateData(_data.Rewards);

            // The check mark object is optional; when it is null this step is skipped.
            if (IsDone && IsDoneCheckMark != null)
                IsDoneCheckMark.SetActive(true);
        }

        private void UpdateResource(ProductQuantity vm, ProductUserCount data)
        {
            vm.ProductCount = data;
        }

        private void UpdateReward(RewardViewModel vm, VOReward data)
        {
            vm.Reward = data;
        }
    }
}
