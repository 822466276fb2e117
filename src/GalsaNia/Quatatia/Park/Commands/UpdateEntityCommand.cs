/*
 * Sends the current placement of an existing park entity (cell, rotation, scale, flip state, id
 * and optional work times) under a caller-chosen command name. Execution changes nothing locally,
 * so the entity's data must already hold the new values when the transfer data is built.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Commands;
using System.Collections.Generic;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Employees;

namespace GalsaNia.Quatatia.Park.Commands
{
    public class UpdateEntityCommand : AbstractCommand
    {
        protected string _name;
        protected ParkObjectDataProvider _entity;

        public UpdateEntityCommand(string name, ParkObjectDataProvider entity)
            : base()
        {
            _name = name;
            _entity = entity;
        }

        /// <summary>
        /// The caller sets this before the command is sent; it goes into the transfer data even
        /// when left null.
        /// </summary>
        public IEnumerable<EmployeeWorkTime> WorkTimes { get; set; }

        protected override void ExecuteCommand()
        {

        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("cell_x", _entity.Data.cell_x);
            data.Add("cell_y", _entity.Data.cell_y);
            data.Add("rotation", _entity.Data.Rotation);
            data.Add("scale", _entity.Data.Scale);
            data.Add("instance_id", _entity.Data.id);
            data.Add("flipped", _entity.Data.flipped);
            data.Add("work_times", WorkTimes);
        }

        protected override void OnCommandAdded()
        {
            base.OnCommandAdded();
        }

        public override string CommandName
        {
            get { return _name; }
        }
    }
}
