/*
 * Payment request for a full energy refill, sent under the command name shown with a quantity of
 * one. After the base payment step runs, it replaces the provider's energy with a new info whose
 * energy equals its maximum. It then announces the refill on the message bus.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Energy
{
	public class RefillEnergyRequest : BasePaymentRequest<RefillEnergyRequest>
	{
		public override string CommandName
		{
			get { return "buyRefillEnergy"; }
		}

		public const string BUY_OPTION = "refill_energy_base";

		private IEnergyProvider _energyProvider;

		public RefillEnergyRequest(IPrice price, IEnergyProvider energyProvider)
			: base(price, 1)
		{
			_energyProvider = energyProvider;
		}

		protected override void ExecuteCommand()
		{
			base.ExecuteCommand();
			// Energy is raised to MaxEnergy while the maximum stays the same, e.g. 3 of 20 becomes
			// 20 of 20.
			_energyProvider.UpdateEnergy(
				 new EnergyInfo
				 {
					  Energy = _energyProvider.EnergyInfo.MaxEnergy,
					  MaxEnergy = _energyProvider.EnergyInfo.MaxEnergy
				 });

			// EnergyInfo is read after UpdateEnergy, so the message carries the refilled values.
			_messageBus.Publish(new RefillEnergyMessage(this, _energyProvider.EnergyInfo));
		}
	}
}
