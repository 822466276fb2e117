/*
 * Defines a command that cancels an upgrade by removing it from the module's current upgrades,
 * identified by the name "cancelUpgrade".
 */
namespace GalsaNia.Quatatia.Modules.Upgrades.Commands
{
	public class CancelUpgradeCommand : AbstractUpgradeCommand
	{
		public CancelUpgradeCommand(UpgradeModule module, VOUpgrade upgrade):base(module, upgrade)
		{
		}

		protected override void ExecuteCommand()
		{
			this._module.CurrentUpgrades.Remove(_upgrade);
		}

		public override string CommandName
		{
			get { return "cancelUpgrade"; }
		}
	}
}
