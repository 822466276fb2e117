/*
 * Base for upgrade commands. It holds the module and upgrade and adds the target instance id, the
 * upgrade template id and the fixed target type "building" to the transfer data. Subclasses call
 * this before adding their own keys.
 */
namespace GalsaNia.Quatatia.Modules.Upgrades.Commands
{
	using GalsaNia.Quatatia.Modules.Commands;
	using Mongo;
	using System.Collections.Generic;

	public abstract class AbstractUpgradeCommand : AbstractCommand
	{
		protected VOUpgrade _upgrade;
		protected UpgradeModule _module;


		public AbstractUpgradeCommand(UpgradeModule module, VOUpgrade upgrade)
		{
			_module = module;
			_upgrade = upgrade;
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("instance_id", _module.UpgradeTarget.Id);
			data.Add("upgrade_id", _upgrade.Template.Id);
			data.Add("upgrade_target_type", "building");
		}
	}
}
