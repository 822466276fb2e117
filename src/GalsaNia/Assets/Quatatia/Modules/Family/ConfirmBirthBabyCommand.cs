/*
 * Sends a family's building instance id, baby name id and baby gender to the server under the name
 * "confirmBabyBirth". ExecuteCommand is empty, so running the command changes nothing locally, and
 * the family info is read only when the transfer data is built.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Assets.Quatatia.Modules.Family
{
	using GalsaNia.Quatatia.Modules.Family;

	public class ConfirmBirthBabyCommand : AbstractCommand
	{
		private VOFamilyInfo _familyInfo;
	
		public ConfirmBirthBabyCommand(VOFamilyInfo familyInfo)
		{
			_familyInfo = familyInfo;
		}
		
		protected override void ExecuteCommand()
		{
		}
		
		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("building_instance_id", _familyInfo.BuildingInstanceId);
			data.Add("baby_name_id", _familyInfo.BabyNameId);
			data.Add("baby_gender", _familyInfo.BabyGender);
		}
		
		public override string CommandName 
		{
			get { return "confirmBabyBirth"; }
		}
	}
}
