/*
 * Harvests all remaining quarries of a supplier after the player has spent energy on it. Unlike
 * the worker harvest it applies no drop bonus and no potions. It unassigns any employees, then
 * runs PlayEffect as a coroutine that shows a particle effect, empties the site, waits one second
 * and only then shows the collect animations and clears the module's HarvestingWithEnergy flag.
 * Product booking, statistics and entity removal come from the inherited OnCommandAdded and
 * ActionDone.
 */
namespace GalsaNia.Quatatia.Park.MaterialSupplier.Commands
{
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Modules.Commands;
    using GalsaNia.Quatatia.Modules.Effects;
    using GalsaNia.Quatatia.Modules.Effects.Messages;
    using GalsaNia.Quatatia.Modules.Employees;
    using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
    using GalsaNia.Quatatia.Modules.Items.Products;
    using GalsaNia.Quatatia.Park.MaterialSupplier;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class HarvestMaterialSupplierWithEnergyCommand : HarvestMaterialSupplierWithoutEnergyCommand
    {
        private IEnumerable<EmployeeWorkTime> _workTimes;
        /// <summary>
        /// Energy values reported through the module's EnergyUsed; they are only forwarded to the
        /// server in AddTransferData.
        /// </summary>
        private float _energyBefore, _energyNeeded;

        public HarvestMaterialSupplierWithEnergyCommand(IMessageBus messageBus, MaterialSupplierDataProvider dataProvider, IProductManager productManager, float energyBefore, float energyNeeded) : base(messageBus, dataProvider)
        {
            _energyBefore = energyBefore;
            _energyNeeded = energyNeeded;
        }

        public override string CommandName
        {
            get
            {
                return "harvestMaterialSupplierWithEnergy";
            }
        }

        protected override void ExecuteCommand()
        {
            _changedProducts = new List<ProductChanged>();

            // Amount = round(quarries_left × loot amount × working-option factor), for example 4
            // quarries × 3 × 1.5 = 18.
            foreach (var loot in _dataProvider.Template.Products)
            {
                _changedProducts.Add(new ProductChanged()
                {
                    ProductId = loot.product_id,
                    Amount = Mathf.RoundToInt(_dataProvider.Data.quarries_left * loot.amount * WorkingOption.GetFactor(_dataProvider.WorkingPlaceData.WorkingOption))
                });
            }

            var assignmentModule = _dataProvider.Owner.GetModule<WorkingPlaceAssignmentModule>();
            // When the module is missing, _workTimes stays null and is sent as null.
            if (assignmentModule != null)
            {
                _workTimes = _employeeManager.UnassignAll(assignmentModule.CurrentAssignedEmployees);
            }

            _coroutineStarter.StartCoroutine(this.PlayEffect());
        }

        protected virtual IEnumerator PlayEffect()
        {
            var rend = (_dataProvider.Owner.Renderer as MeshRenderModule).PrefabInstance.gameObject;

            Vector3 objectPosition = new Vector3(0f, 0f, 0f);
            // Falls back to the world origin when the prefab has no game object.
            if (rend != null)
            {
                objectPosition = rend.transform.position;
            }

            var effect = new ParticleVisualEffect(objectPosition, Vector3.zero, "ManaStrikeEffect");
            _messageBus.Publish(new EffectMessage(this, effect));

            // QuarriesLeft is reset before the one-second effect, so ActionDone, which may run
            // first, reads the emptied site.
            _dataProvider.QuarriesLeft = 0;
            yield return new WaitForSeconds(1f);

            _dataProvider.Data.CompletionTime = null;
            ShowHarvestedText();
            // Clearing the flag re-enables MayUseEnergy and PlayerMayHelp on the module, so a
            // second energy harvest cannot start during the one-second wait.
            _dataProvider.Owner.GetModule<HarvestMaterialSupplierModule>().HarvestingWithEnergy = false;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            // The base adds instance_id and products; the energy values are appended after them.
            base.AddTransferData(data);
            data.Add("work_times", _workTimes);
            data.Add("user_energy", _energyBefore);
            data.Add("energy_needed", _energyNeeded);
        }
    }
}
