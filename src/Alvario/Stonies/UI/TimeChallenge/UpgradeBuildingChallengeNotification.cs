/*
 * Builds the upgrade-building challenge popup with one row per building stage. Rows run from the
 * initial construction through each template upgrade, and each shows costs, possible rewards and
 * whether the player's building has reached that stage. ProcessData finds the challenge's building
 * template, the player's first building of it and any construction of its plan, and keeps the
 * building for GoToBuilding. The buttons either focus that building or grant the challenge's start
 * reward. FixedUpdate counts down the challenge and, when time is up, marks it successful and
 * closes the popup.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Park;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;
using UnityEngine.UI;
using Alvario.Stonies.Modules.TimeChallenge;
using Object = UnityEngine.Object;

namespace Alvario.Stonies.UI.TimeChallenge
{
	public class UpgradeBuildingChallengeNotification : AbstractNotification<global::GameCore.UI.TimeChallenge.EasterChallenge.UpgradeBuildingChallengeNotificationData>
	{
		/// <summary>
		/// The first matching building in the current instance, or null. It is set in ProcessData
		/// and read by GoToBuilding.
		/// </summary>
		GameEntity _building;

		public Button BtnCallToAction;
		public Button BtnCreateAction;

		public Transform ContentRoot;
		public ScrollRect ScrollView;

		public Text TxtDescription;
		public Text TxtRemainingTime;
		public Text TxtTitle;

		public UpgradeBuildingChallengeUpgradeViewModel ViewModelPrefab;

		protected override void ProcessData(global::GameCore.UI.TimeChallenge.EasterChallenge.UpgradeBuildingChallengeNotificationData data)
		{
			base.ProcessData(data);

			// Rows from an earlier showing are removed before new ones are added.
			ContentRoot.DestroyChildren();

			TxtTitle.text = Loca.Get("popup_" + data.UpgradeBuildingChallengeTemplate.Id + "_title");
			TxtDescription.text = Loca.Get(data.UpgradeBuildingChallengeTemplate.Id + "_description");

			var tmp = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactory<BuildingFactory>().GetTemplate(data.UpgradeBuildingChallengeTemplate.BuildingId);
			VOBuildingTemplate building = tmp as VOBuildingTemplate;
			// Without a building template, the popup keeps its title and description but gets no
			// rows and no button changes.
			if (building == null)
			{
				return;
			}
			var possibleConstructions = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactory<ConstructionFactory>().GetTemplate(building.construction_plan_id) as VOConstructionPlan;
			var buildings = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS)
				.Where(b => b.GetModule<BuildingDataProvider>().Template == building)
				.ToList();

			var instance = ServiceLocator.Instance.GetService<IInstanceManager>();
			var constructions = instance.Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.CONSTRUCTIONS)
				.Where(c => c.GetModule<ConstructionDataProvider>().Template.id == building.construction_plan_id);
			GameEntity construction = constructions.Count() > 0 ? constructions.ElementAt(0) : null;

			_building = buildings.Count > 0 ? buildings[0] : null;

			int highestLevel = _building != null ? _building.GetModule<BuildingDataProvider>().UpgradeStage + 1 : 0;

			int i = 0;

			// Row 0 stands for the first construction. It is a synthetic upgrade whose id ends in
			// _0 and whose costs are the construction plan's resources.
			VOUpgradeTemplate startUpgrade = new VOUpgradeTemplate();
			startUpgrade.Id = "upgrade_" + building.id  + "_0";
			startUpgrade.RequiredProducts = new System.Collections.Generic.List<VOProductEntry>();
			foreach( VOConstructionPlanResource planResource in possibleConstructions.Resources)
			{
				startUpgrade.RequiredProducts.Add(new VOProductEntry(){ 
					ProductId = planResource.ProductId, 
					Amount = planResource.Count
				});
			}

			var viewModel = Object.Instantiate(ViewModelPrefab, ContentRoot);
			// A row counts as bought when UpgradeStage + 1 is greater than the row index. With
			// UpgradeStage 1, rows 0 and 1 are checked and row 2 is not; with no building, nothing
			// is checked.
			viewModel.Initialize(startUpgrade, _building != null && (_building.GetModule<BuildingDataProvider>().UpgradeStage + 1) > i, highestLevel, i, data.UpgradeBuildingChallengeTemplate.PossibleRewards[i]);
			viewModel.transform.localScale = Vector3.one;
			viewModel.transform.localPosition = Vector3.zero;
			i++;

			// PossibleRewards is indexed by row, so it needs one more entry than the building has
			// upgrades.
			foreach (VOUpgradeTemplate upgrade in building.upgrades)
			{
				viewModel = Object.Instantiate(ViewModelPrefab, ContentRoot);
				viewModel.Initialize(upgrade, _building != null && (_building.GetModule<BuildingDataProvider>().UpgradeStage + 1) > i, highestLevel, i, data.UpgradeBuildingChallengeTemplate.PossibleRewards[i]);
				viewModel.transform.localScale = Vector3.one;
				viewModel.transform.localPosition = Vector3.zero;
				i++;
			}

			// With a building, the call-to-action is clickable. With only a construction, it is
			// shown but disabled. With neither, only the create button shows.
			BtnCallToAction.interactable = _building != null;
			BtnCallToAction.gameObject.SetActive(_building != null || construction != null);
			BtnCreateAction.gameObject.SetActive(_building == null && construction == null);

			ScrollView.StopMovement();
			// The scroll position is set half a second later, ending at vertical and horizontal
			// normalized position 1, and any remaining motion is stopped again.
			Bootstrap.Instance.WaitForSeconds(() =>
			{
				ScrollView.normalizedPosition = new Vector2(0, 1);
				ScrollView.verticalNormalizedPosition = 1;
				ScrollView.horizontalNormalizedPosition = 1;
				ScrollView.StopMovement();
			}, 0.5f);
		}

		public void GoToBuilding()
		{
			if (_building == null)
			{
				return;
			}
			// Publishes a FocusMessage for the building's center cell, then closes the popup.
			_bus.Publish(new FocusMessage(_building.Spatial.CenterCell, this, true));
			Close();
		}

		public void CreateBuilding()
		{
			// Nothing happens when the template has no start rewards.
			if (Data.UpgradeBuildingChallengeTemplate.StartRewards == null || Data.UpgradeBuildingChallengeTemplate.StartRewards.Count() == 0)
			{
				return;
			}
			var rewardManager = ServiceLocator.Instance.GetService<IRewardManager>();
			// Only the first start reward is granted, and Cast requires it to be a VOReward.
			rewardManager.GrantPendingReward(Data.UpgradeBuildingChallengeTemplate.StartRewards.Cast<VOReward>().First());
			Close();
		}

		void FixedUpdate()
		{
			float RemainingTime = Data.UpgradeBuildingChallenge.RemainingTime - (Time.realtimeSinceStartup - Data.UpgradeBuildingChallenge.TimeOfCreation);

			TxtRemainingTime.text = DateUtils.timeSpanString(RemainingTime);
			if (RemainingTime <= 0)
			{
				// Running out of time marks the challenge as successful before the popup closes.
				Data.UpgradeBuildingChallenge.State = TimeChallengeState.STATE_SUCCESS;
				Close();
			}
		}
	}
}
