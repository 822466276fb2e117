/*
 * Removes a park entity: execution takes its owning entity out of that entity's manager locally,
 * and the transfer data carries only the instance id.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Commands;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park.Commands
{
    public class RemoveEntityCommand : AbstractCommand
	{
		private string _name;
		private ParkObjectDataProvider _dataProvider;
		
		public RemoveEntityCommand(string name, ParkObjectDataProvider dataProvider) 
		{
			_name = name;
	    _dataProvider = dataProvider;
		}
		
		protected override void ExecuteCommand() 
		{
			_dataProvider.Owner.EntityManager.RemoveEntity(_dataProvider.Owner);
		}
		
		protected override void AddTransferData(Dictionary<string,object> data) 
		{
			// Only the id is sent; the name given to the constructor becomes the command name.
			data.Add("instance_id", _dataProvider.Id);
		}
		
		public override string CommandName 
		{
			get { return _name; }
		}
    }
}
