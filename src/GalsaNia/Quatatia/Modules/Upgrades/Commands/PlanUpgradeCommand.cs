/*
 * Records the choice of an upgrade template: ExecuteCommand appends a new upgrade to the module's
 * current upgrades, planned but not started or finished and with no completion time, and asks the
 * UI to show the upgrade info panel for the building; the transfer data names the building and
 * template.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Upgrades.Scripts;


namespace GalsaNia.Quatatia.Modules.Upgrades.Commands
{
	/// <summary>
	/// Plans an upgrade.
	/// </summary>
	public class PlanUpgradeCommand : AbstractCommand
	{
		private UpgradeModule _module;
		private VOUpgradeTemplate _upgradeTemplate;


		public PlanUpgradeCommand(UpgradeModule module, VOUpgradeTemplate upgrade)
		{
			_module = module;
			_upgradeTemplate = upgrade;
		}

		protected override void ExecuteCommand()
		{
			var vo = new VOUpgrade
			{
				CompletionTime = null,
				Template = _upgradeTemplate,
				UpgradeId = _upgradeTemplate.Id,
				Planned = true,
				Started = false,
				Finished = false
			};

			_module.CurrentUpgrades.Add(vo);

			_messageBus.Publish(new ShowIngameInfoMessage(this, typeof(UpgradeIngameInfo), _module.Owner));
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("instance_id", _module.UpgradeTarget.Id);
			data.Add("upgrade_id", _upgradeTemplate.Id);
			// The target type is always sent as building.
			data.Add("upgrade_target_type", "building");
		}

		public override string CommandName
		{
			get
			{
				return "planUpgrade";
			}
		}
	}
}
