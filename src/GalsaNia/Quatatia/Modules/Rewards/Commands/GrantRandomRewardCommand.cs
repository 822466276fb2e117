/*
 * Base command that grants random rewards the server returned for the previous command. When the
 * command is added, it drops rewards whose multiplier is not active, grants the rest and plays
 * fly-to effects from the entity's cell. It then clears the pending list. `ActionDone` stores the
 * `next_rewards` from the server response on the same provider, so each command grants what the
 * one before it fetched.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Energy.Scripts;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using Galsania.Quatatia.WebServices.DataTransfer;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Rewards.Messages;

namespace GalsaNia.Quatatia.Modules.Rewards.Commands
{
  public abstract class GrantRandomRewardCommand : AbstractCommand
  {
    private IRandomRewardProvider _randomRewardProvider;
    private GameEntity _entity;
    /// <summary>
    /// Set to true in the constructor. Derived commands can clear it to skip granting.
    /// </summary>
    protected bool _grantRandomReward;

    public GrantRandomRewardCommand(IRandomRewardProvider randomRewardProvider, GameEntity entity)
    {
      _randomRewardProvider = randomRewardProvider;
      _entity = entity;
      _grantRandomReward = true;
    }

    protected override void OnCommandAdded()
    {
      base.OnCommandAdded();
      if (_grantRandomReward)
      {
            // Does nothing unless the provider has pending rewards.
            if (_randomRewardProvider.next_rewards != null && _randomRewardProvider.next_rewards.Count > 0)
            {
                IRewardManager rewardManager = ServiceLocator.Instance.GetService<IRewardManager>();
                // Removes every reward that has a multiplier but no active multiplier, before the
                // rest are granted.
                _randomRewardProvider.next_rewards.RemoveAll(r => rewardManager.RewardHasMultiplier(r) && !rewardManager.RewardHasActiveMultiplier(r));

                ServiceLocator.Instance.GetService<IRewardManager>().GrantRewards(_randomRewardProvider.next_rewards);

                // The cell's Y is negated into the world Z axis, and the point is projected onto
                // the "UI - Infos/Pins" layer to give the effect's start position.
                var uiPosition = WorldGUIUtils.World2UIPosition(new Vector3(_entity.Spatial.Cell.X, 0, -_entity.Spatial.Cell.Y), "UI - Infos/Pins");
                ShowRewards(uiPosition);
            }
            // The pending list is cleared even when it was empty, so rewards are never granted
            // twice.
            _randomRewardProvider.next_rewards = null;
        }
      
    }

    /// <summary>
    /// Reads `next_rewards` while it is still set, so it must run before it is cleared in
    /// `OnCommandAdded`.
    /// </summary>
    protected virtual void ShowRewards(Vector3 uiPosition)
    {
      foreach (var reward in _randomRewardProvider.next_rewards)
      {
        switch (reward.Type)
        {
          case RewardType.Energy:
            // Energy flies to the energy widget. The count is parsed from `Params["amount"]`, and
            // `int.Parse` throws if that value is not numeric.
            var energyEffect = new CollectEffect(Resources.Load<Sprite>("Sprites/Icons/blitz_i"), uiPosition, EnergyWidget.ENERGY_WIDGET_TRANSFORM.position, int.Parse(reward.Params["amount"])) { ShowImmediately = true };
            _messageBus.Publish(new EffectMessage(this, energyEffect));
            break;
		  case RewardType.Product:
		  	// Products fly to the warehouse drop position of the first category of their template.
		  	var prodPos = WarehouseWidget.GET_DROP_POSITION(_productManager.GetTemplate(reward.Params["product_id"]).Categories[0]);
			var productEffect = new CollectEffect(ProductUtils.GetProductImageSprite(_productManager.GetTemplate(reward.Params["product_id"])), uiPosition, prodPos, int.Parse(reward.Params["amount"])) { ShowImmediately = true };
            _messageBus.Publish(new EffectMessage(this, productEffect));
			break;
          case RewardType.PremiumShard:
            var premiumPos = WarehouseWidget.GET_DROP_POSITION(_productManager.GetTemplate(ProductManager.PRODUCT_PREMIUM_SHARD).Categories[0]);
            // Premium shards use the fixed premium-shard product template. Unlike energy and
            // products, this effect is not flagged to show immediately.
            var premiumEffect = new CollectEffect(ProductUtils.GetProductImageSprite(_productManager.GetTemplate(ProductManager.PRODUCT_PREMIUM_SHARD)), uiPosition, premiumPos, int.Parse(reward.Params["amount"]));
            _messageBus.Publish(new EffectMessage(this, premiumEffect));
            break;
		  case RewardType.PaintingBox:
		  	// Painting boxes look up their template by `Params["painting_box_id"]`.
		  	var boxPos = WarehouseWidget.GET_DROP_POSITION(_productManager.GetTemplate(reward.Params["painting_box_id"]).Categories[0]);
		  	var boxEffect = new CollectEffect(ProductUtils.GetProductImageSprite(_productManager.GetTemplate(reward.Params["painting_box_id"])), uiPosition, boxPos, int.Parse(reward.Params["amount"]));
		  	_messageBus.Publish(new EffectMessage(this, boxEffect));
		  	break;
		}
      }
    }

    public override void ActionDone(ExecutionBatchResult result)
    {
      var response = new RandomRewardResponse();
      // Fills a `RandomRewardResponse` from the result data and keeps its rewards for the next
      // command that is added.
      Core.WebServices.RemoteServices.Converter.PopulateObject(response, result.data.ToString(), false);
      _randomRewardProvider.next_rewards = response.NextRewards;
    }

  }
}
