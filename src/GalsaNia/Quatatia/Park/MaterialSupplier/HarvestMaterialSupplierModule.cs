/*
 * Gives a material supplier entity three harvest paths: a finish pin commits a worker harvest of
 * the whole stock, spent energy runs the energy harvest, and help from another player takes one
 * quarry. Each path first checks warehouse space, either for the whole stock or for a single
 * quarry. MayUseEnergy and PlayerMayHelp apply the same ordered checks. The HarvestingWithEnergy
 * flag, set in EnergyUsed and cleared by the energy command, blocks both while an energy harvest
 * plays.
 */
namespace GalsaNia.Quatatia.Park.MaterialSupplier
{
	using System.Collections.Generic;
	using Commands;
	using GalsaNia.Core.Game.Entities;
	using GalsaNia.Quatatia.Modules.Animals.Hunt;
	using GalsaNia.Quatatia.Modules.Energy;
	using GalsaNia.Quatatia.Modules.EvoLevel;
	using GalsaNia.Quatatia.Modules.Items.Products;
	using GalsaNia.Quatatia.Modules.PlayerHelp;
	using GalsaNia.Quatatia.Modules.Employees;
	using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
	using GalsaNia.Quatatia.Modules.Pins;
	using GalsaNia.Quatatia.Park.EntityModules;
	using UnityEngine;
	using GalsaNia.Quatatia.Helper;
    using GalsaNia.Core.Messages;

    public class HarvestMaterialSupplierModule : IGameEntityModule, IEnergyUser, IPlayerHelpTarget, IPinActionHandler
	{
	    public bool HarvestingWithEnergy { get; set; }
		public GameEntity Owner { get; set; }
		private MaterialSupplierDataProvider _dataProvider;
		private IProductManager _productManager;
		private IEvoLevelProvider _evoManager;
		private IMessageBus _messageBus;

        /// <summary>
        /// Only the PinType of this config is compared in CommitPinAction, and the same config is
        /// hidden before the harvest runs.
        /// </summary>
        private readonly PinConfig _finishPinConfig = new PinConfig("finish_material_supplier", PinBaseType.Info, float.PositiveInfinity)
            {Depth = 2, IconName = "icon_finish", SpawnPinsForAssignedEmployees = true, ShowInForeignPark = false};

		public HarvestMaterialSupplierModule(GameEntity owner, MaterialSupplierDataProvider dataProvider, IMessageBus bus, IProductManager productManager, IEvoLevelProvider evoLevelProvider)
        {
            this.Owner = owner;
            _dataProvider = dataProvider;
            _productManager = productManager;
            _evoManager = evoLevelProvider;
            _messageBus = bus;
        }

		private VOMaterialSupplierTemplate _template
		{
			get { return this._dataProvider.Template; }
		}

		private VOMaterialSupplier _data
		{
			get { return this._dataProvider.Data; }
		}

		//Module fields

		public void CommitPinAction(PinConfig pinConfig)
		{
			// Ignored for other pins or an empty site; if the whole stock does not fit into the
			// warehouse, only the no-space message is shown.
			if (pinConfig.PinType == this._finishPinConfig.PinType && _data.quarries_left > 0)
			{
				if (HasWarehouseSpaceForCurrentDrop())
				{
					Owner.GetModule<PinModule>().HidePin(this._finishPinConfig);
					HarvestMaterialSupplierCommand cmd = new HarvestMaterialSupplierCommand(_dataProvider);
					cmd.Execute();
				}
				else
				{
					_productManager.ShowNoSpaceLeftMessage();
				}
			}
		}

		/// <summary>
		/// Counts the whole remaining stock as round(amount × quarries left × DropBonus ×
		/// working-option factor), for example 2 × 5 × 1 × 1 = 10; potion bonuses are not counted.
		/// </summary>
		bool HasWarehouseSpaceForCurrentDrop()
		{
			List<ProductCount> necessaryPositionsList = new List<ProductCount>();
			foreach (var loot in _template.Products)
			{
				necessaryPositionsList.Add(new ProductCount()
				{
					Product = loot.ProductTemplate,
					Count = Mathf.RoundToInt(loot.amount * _data.quarries_left * this._data.DropBonus * WorkingOption.GetFactor(_dataProvider.WorkingPlaceData.WorkingOption))
                });
            }
			return _productManager.HasWarehouseSpace(necessaryPositionsList);
		}

		public int RequiredEvoLevel
		{
			get
			{
				return _template.Evolevel;
			}
		}

		/// <summary>
		/// The checks run in order and the first match wins. A site with a running timer therefore
		/// reports WorkerAssigned even when the warehouse is full, and a template without mana cost
		/// is never Allowed.
		/// </summary>
		public UseEnergyAllowance MayUseEnergy
		{
			get
			{
				if (HarvestingWithEnergy)
				{
					return UseEnergyAllowance.DefaultNotAllowed;
				}
				if (_template != null && _template.NeededManaPerQuarry <= 0)
				{
					return UseEnergyAllowance.DefaultNotAllowed;
				}
				if (_dataProvider != null && _dataProvider.CompletionTime != null)
				{
					return UseEnergyAllowance.WorkerAssigned;
				}
				if (!HasWarehouseSpaceForCurrentDrop())
				{
					return UseEnergyAllowance.WarehouseFull;
				}
				if (_template != null && this._evoManager != null && _evoManager.EvoLevel.Level < _template.Evolevel)
				{
					return UseEnergyAllowance.HigherEvoRequired;
				}
				if (_data != null && _data.CompletionTime == null && _data.quarries_left > 0)
				{
					return UseEnergyAllowance.Allowed;
				}
				return UseEnergyAllowance.DefaultNotAllowed;
			}
		}

		/// <summary>
		/// Mana per quarry × quarries left × mana factor, for example 5 × 4 × 1 = 20.
		/// </summary>
		public float EnergyNeeded
		{
			get
			{
				return this._template.NeededManaPerQuarry * this._data.quarries_left * WorkingOption.GetManaFactor(this._data.WorkingOption);
			}
		}

		public void EnergyUsed(float energyBefore, float energyNeeded)
		{
		    // Repeats the guards of MayUseEnergy; setting the flag before Execute blocks a second
		    // energy harvest.
		    if(!this.HarvestingWithEnergy && this._data.quarries_left > 0 && this.HasWarehouseSpaceForCurrentDrop())
		    {
		        this.HarvestingWithEnergy = true;
		        HarvestMaterialSupplierWithEnergyCommand cmd = new HarvestMaterialSupplierWithEnergyCommand(this._messageBus, this._dataProvider, this._productManager, energyBefore, energyNeeded);
		        cmd.Execute();
		    }
		}

		public GalsaNia.Quatatia.Modules.Energy.EnergyEffects UsageEffect
		{
			get { return GalsaNia.Quatatia.Modules.Energy.EnergyEffects.Hammer; }
		}

		public void OnEnergyClick()
		{
			// Switches to the click animation only when the renderer has that state.
			if (this.Owner.Renderer.HasState("clicking"))
				this.Owner.Renderer.State = "clicking";
		}

		//Energy fields

		public void PlaySoundEffect()
		{
			;
		}

		public int ClicksNeeded
		{
			get { return this._template.ClicksNeeded; }
		}

		public int ClickDuration
		{
			get { return _template.ClickDuration; }
		}

		public string InfoText
		{
			get
			{
				// Shows the remaining quarry count.
				return _data.quarries_left.ToString();
			}
		}


		//Player help fields

		public bool PlayerMayHelp
		{
			get
			{
				// Same ordered checks as MayUseEnergy, but the warehouse check covers only one
				// quarry's loot.
				if (HarvestingWithEnergy)
				{
					return false;
				}
				if (_template != null && _template.NeededManaPerQuarry <= 0)
				{
					return false;
				}
				if (_dataProvider != null && _dataProvider.CompletionTime != null)
				{
					return false;
				}
				if (!HasWarehouseSpaceForSingleDrop())
				{
					return false;
				}
				if (_template != null && this._evoManager != null && _evoManager.EvoLevel.Level < _template.Evolevel)
				{
					return false;
				}
				if (_data != null && _data.CompletionTime == null && _data.quarries_left > 0)
				{
					return true;
				}
				return false;
			}
		}

		public void ShowCantHelpCause()
		{
            // Only the warehouse cause gets a message, and this check covers the whole stock
            // rather than the single quarry that PlayerMayHelp tests.
            if (!HasWarehouseSpaceForCurrentDrop())
            {
                _productManager.ShowNoSpaceLeftMessage();
            }
		}

		public void UsePlayerHelp()
		{
            // The single-quarry space check is repeated here; without room nothing happens.
            if (HasWarehouseSpaceForSingleDrop())
            {
                HarvestMaterialSupplierWithoutEnergyCommand cmd = new HarvestMaterialSupplierWithoutEnergyCommand(this._messageBus, this._dataProvider);
                cmd.Execute();
            }
		}

		bool HasWarehouseSpaceForSingleDrop()
		{
			// One quarry's drop: each loot amount unscaled, matching the single-quarry command.
			List<ProductCount> necessaryPositionsList = new List<ProductCount>();
			foreach (var loot in _template.Products)
			{
				necessaryPositionsList.Add(new ProductCount()
				{
					Product = loot.ProductTemplate,
					Count = loot.amount
				});
			}
			return _productManager.HasWarehouseSpace(necessaryPositionsList);
		}

		public void PlayHelpSoundEffect()
		{
			PlaySoundEffect();
		}

		public void OnPlayerHelpClick()
		{
			if (this.Owner.Renderer.HasState("clicking"))
				this.Owner.Renderer.State = "clicking";
		}

		public void EmployeeDeselected(EmployeeDataProvider employee)
		{
			;
		}
	}
}
