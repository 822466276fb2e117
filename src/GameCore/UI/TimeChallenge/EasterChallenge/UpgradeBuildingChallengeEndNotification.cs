/*
 * Shows the end popup for an upgrade-building challenge. It copies the title and content from the
 * data, then chooses the reward line and icon by what the player has of the challenge building. A
 * building in the current instance supplies its stage, and a construction alone counts as stage 0.
 * With neither, the popup shows a no-building text and hides the icon.
 */
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction.Park;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.UI.TimeChallenge.EasterChallenge
{
	public class UpgradeBuildingChallengeEndNotification : AbstractNotification<UpgradeBuildingChallengeNotificationData>
	{
		public Text Title;
		public Text Content;
		public Image BuildingIcon;
		public Text RewardText;

		protected override void ProcessData(UpgradeBuildingChallengeNotificationData data)
		{
			base.ProcessData(data);

			Title.text = data.Title;
			Content.text = data.Content;

			var instance = ServiceLocator.Instance.GetService<IInstanceManager>();
			var tmp = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactory<BuildingFactory>().GetTemplate(data.UpgradeBuildingChallengeTemplate.BuildingId);
			VOBuildingTemplate building = tmp as VOBuildingTemplate;
			var buildings = instance.Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS)
				.Where(b => b.GetModule<BuildingDataProvider>().Template == building)
				.ToList();

			// Constructions are matched by the building template's construction plan id, and the
			// first match, if any, is used.
			var possibleConstructions = instance.Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.CONSTRUCTIONS)
				.Where(c => c.GetModule<ConstructionDataProvider>().Template.id == building.construction_plan_id);
			var construction = possibleConstructions.Count() > 0 ? possibleConstructions.ElementAt(0) : null;

			var gameEntity = buildings.Count > 0 ? buildings[0] : null;
			if (gameEntity != null)
			{
				// An upgrade still in progress counts as done. For example, UpgradeStage 2 with a
				// current upgrade gives stage 3, shown as stage 4 with icon suffix _3.
				int stage = gameEntity.GetModule<BuildingDataProvider>().UpgradeStage;

				if (gameEntity.GetModule<UpgradeModule>().GetCurrentUpgrade() != null)
				{
					stage++;
				}

				RewardText.text = Loca.Get("popup_" + data.UpgradeBuildingChallengeTemplate.Id + "_end_reward", "stage", (stage + 1).ToString());
				BuildingIcon.sprite = IconUtils.GetIcon("upgrades/upgrade_" + data.UpgradeBuildingChallengeTemplate.BuildingId + "_" + stage);
			}
			else if (construction != null)
			{
				// A construction alone counts as stage 0, so the text shows 1 and the icon uses
				// suffix _0.
				RewardText.text = Loca.Get("popup_" + data.UpgradeBuildingChallengeTemplate.Id + "_end_reward", "stage", 1.ToString());
				BuildingIcon.sprite = IconUtils.GetIcon("upgrades/upgrade_" + data.UpgradeBuildingChallengeTemplate.BuildingId + "_0");
			}
			else
			{
				RewardText.text = Loca.Get("popup_upgrade_challenge_end_reward_no_building");
				BuildingIcon.gameObject.SetActive(false);
			}
		}
	}
}
