/*
 * Bus message published by RefillEnergyRequest after it has set the provider to full energy. It
 * carries the provider's energy info as read at that point, and EnergyWidget reacts to it by
 * starting its refill effects.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// This just informs about a "Refilled Energy Source" action
/// /// </summary>
namespace GalsaNia.Quatatia.Modules.Energy
{
	public class RefillEnergyMessage : MessageBase
	{
		public RefillEnergyMessage(object sender, IEnergyInfo newEnergy)
			: base(sender)
		{
			EnergyInfo = newEnergy;
		}

		public IEnergyInfo EnergyInfo { get; private set; }
	}
}
