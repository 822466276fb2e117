/*
 * Backs a placed park decoration with its server data and its reward collection. Each simulation
 * tick looks up the rendered prefab until it is found, then shows a sparkle once the charge timer
 * has run out. A click on one's own park opens the info panel or collects. Collecting needs both a
 * ready timer and an existing sparkle, so an earlier UpdateSimulation tick must have created the
 * sparkle. Product rewards are checked against warehouse space before the collect command runs.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Decoration.Commands;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.MaterialSupplier.Commands;
using GalsaNia.Quatatia.Park.Simulation;
using UnityEngine;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Decoration
{
	public class DecorationDataProvider : ParkObjectDataProvider<VODecorationTemplate, VODecoration>, ISimulationListener, IEntityClickedModule, IDisposable, IRemovable
	{
		private GameObject _gameObject;
		protected IMessageBus _messageBus;
		private ParticleSystem _sparkleEffect;
		private bool _disposed;
		/// <summary>
		/// Counts live providers. The constructor raises it, and it is lowered once: by Dispose,
		/// whose SuppressFinalize stops the finalizer, or otherwise by the finalizer.
		/// </summary>
		public static int InstanceCount;

		public DecorationDataProvider(GameEntity owner, VODecorationTemplate template, VODecoration deco, IMessageBus messageBus) : base(owner, template, deco, GameEntityTypeStone.DECORATIONS)
		{
			this.removalAction = "removeDecoration";
			this.updateAction = "updateDecoration";
			this.createAction = "createDecoration";
			this._messageBus = messageBus;
			DecorationDataProvider.InstanceCount++;
		}

		~DecorationDataProvider()
		{
			DecorationDataProvider.InstanceCount--;
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool explicitCall)
		{
			// Repeated calls return here, so the count is lowered and the effect destroyed only
			// once.
			if (this._disposed)
			{
				return;
			}
			DecorationDataProvider.InstanceCount--;
			if (this._sparkleEffect != null)
			{
				UnityEngine.Object.Destroy(this._sparkleEffect.gameObject);
				this._sparkleEffect = null;
			}
			this._disposed = true;
		}

		public void Collect()
		{
			// The sparkle check makes collecting depend on a prior CheckSparkle call, so a ready
			// decoration without the effect cannot be collected.
			if (this.Collectable && this._sparkleEffect != null)
			{
				if (this.hasEnoughWarehouseSpaceForRewards())
				{
					CollectDecorationRewardCommand collectDecorationRewardCommand = new CollectDecorationRewardCommand(this);
					collectDecorationRewardCommand.Execute();
					// The effect is only hidden, not destroyed, so CheckSparkle can show it again
					// for the next charge.
					this._sparkleEffect.gameObject.SetActive(false);
				}
				else
				{
					ServiceLocator.Instance.GetService<IProductManager>().ShowNoSpaceLeftMessage();
				}
			}
		}

		private bool hasEnoughWarehouseSpaceForRewards()
		{
			IProductManager service = ServiceLocator.Instance.GetService<IProductManager>();
			List<ProductCount> list = new List<ProductCount>();
			// Only product rewards need warehouse room, so other reward types are skipped. Params
			// values are strings, and int.Parse throws on an amount that is not a number.
			foreach (VOReward current in this.data.next_rewards)
			{
				if (current.Type == RewardType.Product)
				{
					list.Add(new ProductCount
					{
						Product = service.GetTemplate(current.Params["product_id"]),
						Count = int.Parse(current.Params["amount"])
					});
				}
			}
			return service.HasWarehouseSpace(list);
		}

		public virtual bool Collectable
		{
			get
			{
				// Ready once no seconds remain: 0 or a negative value is collectable, 5 is not.
				// With no data or no charge time it is never collectable.
				return this.data != null && this.data.next_charge_time != null && this.data.next_charge_time.GetRemainingSeconds() <= 0L;
			}
		}

		public void AdvanceSimulation(ParkState state)
		{
		}

		public void UpdateSimulation()
		{
			if (this._gameObject == null)
			{
				// Once found, the prefab is cached; while it is null the lookup is retried on
				// every tick.
				this._gameObject = ((base.Owner.Renderer as MeshRenderModule).PrefabInstance as GameObject);
			}
			this.CheckSparkle();
		}

		public virtual void CheckSparkle()
		{
			if (this.Collectable && this._gameObject != null)
			{
				if (this._sparkleEffect == null)
				{
					// Created on first readiness and placed at the prefab's origin, so it moves
					// with the decoration.
					this._sparkleEffect = (UnityEngine.Object.Instantiate<ParticleSystem>(Resources.Load<ParticleSystem>("Prefabs/Effects/SparkleEffect")) as ParticleSystem);
					this._sparkleEffect.transform.parent = this._gameObject.transform;
					this._sparkleEffect.transform.localPosition = new Vector3(0f, 0f, 0f);
				}
				this._sparkleEffect.gameObject.SetActive(true);
				this._sparkleEffect.Play();
			}
		}

		public override CreateEntityCommand CreateEntityCommand()
		{
			return new CreateDecorationCommand(this.createAction, this, this._defaultSound);
		}

		public override void CommitEntityRemoval()
		{
			this._messageBus.Publish<HideIngameInfoMessage>(new HideIngameInfoMessage(this, typeof(Scripts.DecorationIngameInfo), Owner, true));
			base.CommitEntityRemoval();
		}

		public virtual bool EntityClicked(bool ownPark)
		{
			if (ownPark)
			{
				// A decoration that is not ready shows its info panel, and Collect below then does
				// nothing because Collectable is false.
				if (!this.Collectable)
				{
					this._messageBus.Publish<ShowIngameInfoMessage>(new ShowIngameInfoMessage(this, typeof(Scripts.DecorationIngameInfo), Owner, true, null));
				}
				this.Collect();
				return true;
			}
			return false;
		}

		public bool Removable()
		{
			return true;
		}

		public bool AvoidContextMenuWhenHandled
		{
			get
			{
				return true;
			}
		}

		public Type ContextMenu
		{
			get
			{
				return null;
			}
		}
	}
}
