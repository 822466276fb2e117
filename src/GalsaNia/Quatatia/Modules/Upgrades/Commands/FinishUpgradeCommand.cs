/*
 * Completes an upgrade on a building. It releases the employees assigned to the upgrade's working
 * place, marks the upgrade finished, applies its bonuses to the target and plays a firework effect
 * over the building. When the command is added, it counts a statistic and announces the finish on
 * the message bus. The employees' recorded work times go into the transfer data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.EventBuildings.messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Upgrades.Commands
{
	/// <summary>
	/// Marks an upgrade as finished.
	/// </summary>
	public class FinishUpgradeCommand : AbstractUpgradeCommand
	{
		private IEnumerable<EmployeeWorkTime> _workTimes;


		public FinishUpgradeCommand(UpgradeModule module, VOUpgrade upgrade) : base(module, upgrade)
		{
		}

		protected override void ExecuteCommand()
		{
			// First throws unless the owner has a working-place assignment module whose working
			// place is this upgrade module.
			var workingModule = _module.Owner.GetModules<WorkingPlaceAssignmentModule>().First(e => e.WorkingPlace == _module);
			_workTimes = _employeeManager.UnassignAll(workingModule.CurrentAssignedEmployees);

			_upgrade.CompletionTime = null;
			_upgrade.Finished = true;
			_upgrade.Started = false;
			_module.UpgradeTarget.ApplyBoni(_upgrade);

			FireWork();
		}

		private void FireWork()
		{
			Vector3 userDirection = new Vector3(1, 1, 1);

			float xVal = 0.0f;
			float yVal = 0.0f;
			_module.Owner.Spatial.OccupiedCells.CalcBarycenter(out xVal, out yVal);
            // Grid x maps to world x and grid y to negative world z; e.g. a barycenter of (3, 4)
            // gives (3.5, -0.5, -4.5).
            Vector3 worldPosition = new Vector3(xVal, 0, -yVal) + new Vector3(0.5f, -0.5f, -0.5f);

			ParticleVisualEffect _ParticleVisualEffect = new ParticleVisualEffect(worldPosition, userDirection, "3DFirework");
			_messageBus.Publish(new EffectMessage(this, _ParticleVisualEffect));
		}

		protected override void OnCommandAdded()
		{
			base.OnCommandAdded();

			ServiceLocator.Instance.GetService<IStatistics>().IncrementStat(_upgrade.UpgradeId + "_upgraded");
			_messageBus.Publish(new UpgradeFinishedMessage(this, _module.Owner.GetModule<BuildingDataProvider>(), _upgrade));
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			base.AddTransferData(data);
			data.Add("work_times", _workTimes);
		}

		public override string CommandName
		{
			get
			{
				return "finishUpgrade";
			}
		}
	}
}
