/*
 * Fills one row of an upgrade-challenge list. It sets the stage title and icon, and adds a cost
 * entry for each required product showing the amount needed against what the player owns. It also
 * adds a view for each possible reward and shows the checkmark when the stage is marked bought.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Alvario.Stonies.Modules.TimeChallenge
{
	public class UpgradeBuildingChallengeUpgradeViewModel : MonoBehaviour
	{
		public Image ImgIcon;
		public Image ImgCheckmark;
		public Text TxtUpgradeName;
		public Transform RewardContentRoot;
		public Transform CostsContentRoot;

		/// <summary>
		/// Lets Unity load values stored under the serialized name RewardPrefab into this field.
		/// </summary>
		[FormerlySerializedAs("RewardPrefab")]
		public ProductQuantity ProductQuantityPrefab;

		public RewardViewModel RewardViewModelPrefab;


		public void Initialize(VOUpgradeTemplate upgrade, bool alreadyBought, int buildingUpgradeStage, int rewardUpgradeStage, VOUpgradeChallengeStageReward possibleRewards)
		{
			// Stages are shown one-based, so Stage 0 looks up the key upgrade_stage_1.
			TxtUpgradeName.text = Loca.Get("upgrade_stage_" + (upgrade.Stage + 1));

			ImgIcon.sprite = IconUtils.GetIcon("upgrades/" + upgrade.Id);
			ImgIcon.SetNativeSize();

			var productManager = ServiceLocator.Instance.GetService<IProductManager>();
			foreach (var cost in upgrade.RequiredProducts)
			{
				ProductQuantity pc = Object.Instantiate(ProductQuantityPrefab, CostsContentRoot);
				// Count is the amount the stage needs, and UserCount is what the product manager
				// reports the player holds, looked up by the product template's id.
				pc.ProductCount = new ProductUserCount()
				{
					Product = cost.ProductTemplate,
					Count = cost.Amount,
					UserCount = productManager.GetProductCount((string)cost.ProductTemplate.Id)
				};
			}

			foreach (IReward template in possibleRewards.Rewards)
			{
				var viewModel = Object.Instantiate(RewardViewModelPrefab, RewardContentRoot);
				viewModel.Reward = template;
			}

			ImgCheckmark.gameObject.SetActive(alreadyBought);
		}
	}
}
