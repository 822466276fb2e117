/*
 * Paid request that finishes the current upgrade at once: the base payment request handles the
 * price, ExecuteCommand moves the captured upgrade's completion time to now, and AddTransferData
 * adds the building and upgrade ids.
 */
using System.Collections.Generic;

using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;


namespace GalsaNia.Quatatia.Modules.Upgrades.Commands
{
	/// <summary>
	/// Request to accelerate an upgrade.
	/// </summary>
	public class AccelerateUpgradeRequest : BasePaymentRequest<AccelerateUpgradeRequest>
	{
		/// <summary>
		/// The buy option to accelerate an upgrade.
		/// </summary>
		public const string BUY_OPTION = "finish_upgrade_base";
		
		private UpgradeModule _upgradeModule;
		private VOUpgrade _upgrade;


		public AccelerateUpgradeRequest(IPrice price, UpgradeModule upgradeModule) : base(price)
		{
			_upgradeModule = upgradeModule;
			// The upgrade is captured here, so the module must already have a current upgrade; a
			// later change of current upgrade does not affect this request.
			_upgrade = _upgradeModule.GetCurrentUpgrade();
		}

		protected override void ExecuteCommand()
		{
			base.ExecuteCommand();

			_upgrade.CompletionTime = Helper.EpochTime.NOW();
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			base.AddTransferData(data);
			
			data.Add("instance_id", _upgradeModule.UpgradeTarget.Id);
			data.Add("upgrade_id", _upgrade.UpgradeId);
			data.Add("upgrade_target_type", "building");
		}

		public override string CommandName
		{
			get
			{
				return "buyAccelerateUpgrade";
			}
		}
	}
}
