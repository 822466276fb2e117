/*
 * Pays premium currency to move a material supplier and commits the move. Once the command is
 * added, the stored cell is replaced by the entity's current cell, placement and data are
 * committed, the input mode is marked as paid, and a moved message with the old and new cell is
 * published.
 */
using System.Collections.Generic;

using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Modules.Commands;

public class MoveMaterialSupplierRequest : BasePaymentRequest<MoveMaterialSupplierRequest>
{
	private MaterialSupplierDataProvider _dataProvider;
	private MoveMaterialSupplierInputMode _inputMode;

	/// <summary>
	/// The price is the template's MovePrice in premium currency, cast to uint.
	/// </summary>
	public MoveMaterialSupplierRequest(MaterialSupplierDataProvider dataProvider, MoveMaterialSupplierInputMode inputMode) : base(new VOPrice((uint)dataProvider.Template.MovePrice, Currency.Premium), 1)
	{
		this._dataProvider = dataProvider;
		this._inputMode = inputMode;
	}

	protected override void OnCommandAdded()
	{
		base.OnCommandAdded();

		// The old cell must be read from the stored data before it is overwritten with the
		// entity's current position; otherwise both cells in the moved message would be the same.
		var oldCell = Cell.GetCell(this._dataProvider.Data.cell_x, this._dataProvider.Data.cell_y, 0);
		this._dataProvider.Data.cell_x = this._dataProvider.Owner.Spatial.Cell.X;
		this._dataProvider.Data.cell_y = this._dataProvider.Owner.Spatial.Cell.Y;

		this._dataProvider.Owner.CurrentState = GameEntityState.Defining;
		this._dataProvider.Owner.GetModule<IPlacableModule>().PlacementCommit();

		this._dataProvider.Owner.GetModule<IGameEntityDataProvider>().CommitUpdate();
		this._inputMode.PremiumPayed = true;

		_messageBus.Publish(new GameEntityMovedMessage(this, this._dataProvider.Owner, oldCell, this._dataProvider.Owner.Spatial.Cell));
	}

	protected override void AddTransferData(Dictionary<string, object> data)
	{
		base.AddTransferData(data);
		// The base transfer data is kept and the instance id is added to it.
		data.Add("instance_id", this._dataProvider.Id);
	}

	public override string CommandName
	{
		get
		{
			return "moveMaterialSupplier";
		}
	}
}
