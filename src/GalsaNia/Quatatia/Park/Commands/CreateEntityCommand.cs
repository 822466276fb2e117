/*
 * Queues the placement of a new park entity and sends its template, cell, rotation, scale and id
 * in the command's transfer data. Execution plays an optional sound and makes sure the entity has
 * an id, so the id written into the entity's data is the same one sent as "forced_id". Adding the
 * command bumps a per-template build statistic and publishes a built message for the entity's
 * owner.
 */
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Core.Game.Entities;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Core.Service;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Employees;

namespace GalsaNia.Quatatia.Park.Commands
{
	public class CreateEntityCommand : AbstractCommand
	{
		protected string _name;
		protected ParkObjectDataProvider _entity;
		protected string _sound;
		protected ISoundManager _soundManager;
		
		public CreateEntityCommand(string name, ParkObjectDataProvider entity, string sound=null) : base()
		{
			_name = name;	
			_entity = entity;
			_sound = sound;
			_soundManager = ServiceLocator.Instance.GetService<ISoundManager>();

		}

		/// <summary>
		/// The constructor leaves this null; a caller may set it before execution to reuse a known
		/// id, otherwise ExecuteCommand generates one.
		/// </summary>
		public MongoId NewId { get; set; }

		public MongoId ConstructionId { get; set; }

		public IEnumerable<EmployeeWorkTime> WorkTimes { get; set; }
		
		protected override void ExecuteCommand() 
		{	
			if (_sound != null)
			{
				_soundManager.PlaySound(_sound);
			}
			if (NewId == null)
			{
				NewId = MongoId.CreateNew();
				_entity.Data.id = NewId;
			}
		}
		
		protected override void AddTransferData(Dictionary<string,object> data) 
		{
			data.Add("prototype_id", _entity.Template.id);
			data.Add("cell_x", _entity.Data.cell_x);
            data.Add("cell_y", _entity.Data.cell_y);
			data.Add("rotation", _entity.Data.Rotation);
			data.Add("scale", _entity.Data.Scale);
			data.Add("forced_id", NewId);
			data.Add("construction_id", ConstructionId);
			data.Add("work_times", WorkTimes);
		}

		protected override void OnCommandAdded()
		{
			base.OnCommandAdded();

			// The stat key is the template id followed by "_built", so template "X" is counted
			// under "X_built".
			ServiceLocator.Instance.GetService<IStatistics>().IncrementStat(_entity.Template.id.Value + "_built", 1);
			_messageBus.Publish(new GameEntityBuiltMessage(this, _entity.Owner));
		}

		public override string CommandName 
		{
			get { return _name; }
		}
	}
}
