/*
 * Starts a planned upgrade by consuming the template's required products and switching the
 * module's current upgrade from planned to started.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;


namespace GalsaNia.Quatatia.Modules.Upgrades.Commands
{
	/// <summary>
	/// Starts an upgrade.
	/// </summary>
	public class StartUpgradeCommand : AbstractCommand
	{
		private UpgradeModule _upgradeModule;
		private VOUpgradeTemplate _upgradeTemplate;


		public StartUpgradeCommand(UpgradeModule upgradable, VOUpgradeTemplate template)
		{
			_upgradeModule = upgradable;
			_upgradeTemplate = template;
		}

		protected override void ExecuteCommand()
		{
			// Product counts are not checked here; the ingame info panel only offers its start
			// button once every required amount is in stock.
			foreach (var requiredProduct in _upgradeTemplate.RequiredProducts)
			{
				_productManager.RemoveProduct(requiredProduct.ProductTemplate, requiredProduct.Amount);
			}

			var upgrade = _upgradeModule.GetCurrentUpgrade();
			upgrade.Planned = false;
			// No completion time is set here.
			upgrade.Started = true;
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("instance_id", _upgradeModule.UpgradeTarget.Id);
			data.Add("upgrade_id", _upgradeTemplate.Id);
			data.Add("upgrade_target_type", "building");
		}

		public override string CommandName
		{
			get
			{
				return "startUpgrade";
			}
		}
	}
}
