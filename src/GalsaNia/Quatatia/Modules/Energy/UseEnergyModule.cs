/*
 * Entity module that spends energy when its owner is clicked in energy mode. EntityClicked skips
 * owners in empty states and notifies the energy user. It then checks, in order, whether an effect
 * is still running, whether the user allows energy use, and whether the provider holds enough
 * energy; each failure shows its own feedback and returns false. On success the needed energy is
 * spent either directly or inside a coroutine that first shows the cost as floating text and plays
 * a sound. Owner must be set before any click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using System.Collections;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Unlocking;

namespace GalsaNia.Quatatia.Modules.Energy
{
	public class UseEnergyModule : IGameEntityModule
	{
		public UseEnergyModule(IEnergyProvider energyProvider, IEnergyUser energyUser, IMessageBus messageBus, ICoroutineStarter coroutineStarter)
		{
			_energyProvider = energyProvider;
			_energyUser = energyUser;
			_messageBus = messageBus;

			_coroutineStarter = coroutineStarter;
		}

		private IEnergyProvider _energyProvider;
		private IEnergyUser _energyUser;
		private IMessageBus _messageBus;

		/// <summary>
		/// Set while PlayEffects runs; a click during that time returns false right after
		/// OnEnergyClick.
		/// </summary>
		private bool _animating;

		private ICoroutineStarter _coroutineStarter;

		public GameEntity Owner { get; set; }

		public bool EntityClicked()
		{
			// Owners in the empty or empty_finished state skip all checks, yet the click still
			// publishes EnergyUsedMessage and returns true.
			if (Owner.Renderer.State != "empty" && Owner.Renderer.State != "empty_finished")
			{
				// Called before the animating check, so the user is told about every click,
				// including rejected ones.
				_energyUser.OnEnergyClick();

				if (_animating)
				{
					return false;
				}

				if (_energyUser.MayUseEnergy != UseEnergyAllowance.Allowed)
				{
					// Only WarehouseFull produces red scrolling text at the centre cell, and the
					// other two reasons show popups. Any other non-allowed value shows nothing but
					// still returns false.
					string scrollText = string.Empty;
					switch (_energyUser.MayUseEnergy)
					{
						case UseEnergyAllowance.WarehouseFull:
							scrollText = Loca.Get("error_warhouse_full");
							break;
						case UseEnergyAllowance.HigherEvoRequired:
							_messageBus.Publish(new ShowTextMessage(
								this,
								Loca.Get("popup_higher_evo_level_required_content", "level", _energyUser.RequiredEvoLevel.ToString()),
								Loca.Get("popup_higher_evo_level_required_title"),
								"error"));
							break;
						case UseEnergyAllowance.WorkerAssigned:
							_messageBus.Publish(new ShowTextMessage(
								this,
								Loca.Get("popup_cant_use_energy_worker_assigned_content"),
								Loca.Get("popup_cant_use_energy_worker_assigned_title"),
								"error"));
							break;
					}

					if (scrollText != string.Empty)
					{
						_messageBus.Publish(new ShowScrollingMessageMessage(this, scrollText, Color.red, Owner.Spatial.CenterCell));
					}

					return false;
				}

				// Example: with 5 energy and 8 needed, a popup offers a buy button that refills
				// through OnBuyEnergy, and NotEnoughEnergyMessage is published.
				if (_energyProvider.EnergyInfo.Energy < _energyUser.EnergyNeeded)
				{
					string message = Loca.Get("not_enough_energy_popup_content", "amount", _energyUser.EnergyNeeded.ToString());
					string title = Loca.Get("not_enough_energy_popup_title");
					_messageBus.Publish(new ShowPopupMessage(
						this,
						new NotificationConfig(
							typeof(StandardNotification),
							new[] { new NotificationButton(Loca.Get("alert_button_buy_energy"), OnBuyEnergy) },
							new StandardNotificationData
							{
								Title = title,
								Content = message,
								Icon = "error"
							})));

					_messageBus.Publish(new NotEnoughEnergyMessage(this));

					return false;
				}

				EnergyEffects usageEffect = _energyUser.UsageEffect;

				// With an effect, the coroutine spends the energy after showing the cost; with
				// None, energy is spent at once.
				if (usageEffect != EnergyEffects.None)
				{
					_coroutineStarter.StartCoroutine(PlayEffects());
				}
				else
				{
					UseEnegry();
				}
			}
			_messageBus.Publish(new EnergyUsedMessage(this));
			return true;
		}

		private void OnBuyEnergy(INotification notification)
		{
			_energyProvider.RefillEnergy();
		}

		/// <summary>
		/// Sets _animating, shows the cost as blue scrolling text such as "-8 Mana", plays the
		/// user's sound, spends the energy, then clears the flag.
		/// </summary>
		private IEnumerator PlayEffects()
		{
			_animating = true;
			
			Vector3 unityTilePosition = Vector3.zero;
			foreach (Core.Game.Cell cell in Owner.Spatial.OccupiedCells)
			{
				unityTilePosition += new Vector3(cell.X, 0, -cell.Y);
			}
			unityTilePosition /= Owner.Spatial.OccupiedCells.Count();
			_messageBus.Publish(new ShowScrollingMessageMessage(this, "-" + _energyUser.EnergyNeeded + " Mana", Color.blue, Owner.Spatial.CenterCell));

            _energyUser.PlaySoundEffect();

			UseEnegry();

			_animating = false;
			yield break;
		}

	    /// <summary>
	    /// The energy is captured before spending, so EnergyUsed receives the pre-spend value and
	    /// the cost, e.g. 10 and 3 for a cost of 3 at 10 energy.
	    /// </summary>
	    private void UseEnegry()
		{
			float currentEnergy = _energyProvider.EnergyInfo.Energy;
			_energyProvider.UseEnergy(_energyUser.EnergyNeeded);

			_energyUser.EnergyUsed(currentEnergy, _energyUser.EnergyNeeded);
		}
	}
}
