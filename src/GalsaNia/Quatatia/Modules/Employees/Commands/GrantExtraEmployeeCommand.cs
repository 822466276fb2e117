/*
 * Creates an employee the same way its base command does, but also grants starting skill points
 * and reports under its own command name.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Family;
using Galsania.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
	class GrantExtraEmployeeCommand : CreateEmployeeCommand
	{
		private int _skillPoints;

		public GrantExtraEmployeeCommand(uint lifePhase = 3, WorkerType workerType = WorkerType.External, VOFamilyInfo familyInfo = null, int skillPoints = 0) 
			: base(lifePhase, workerType, familyInfo)
		{

			_skillPoints = skillPoints;
		}

		public override string CommandName
		{
			get
			{
				return "createRewardExtraEmployee";
			}
		}

		protected override void ExecuteCommand()
		{
			base.ExecuteCommand();

			// Points are written after the base has built _newEmployee, so they overwrite its
			// initial zero. The same value is also sent as skill_points.
			_newEmployee.Experience.Points = (ulong)_skillPoints;
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			base.AddTransferData(data);
			data.Add("skill_points", _skillPoints);
		}
	}
}
