/*
 * Turns a finished production slot into collected goods. ExecuteCommand computes each result
 * product's amount as entry quantity times slot quantity, queues painting boxes for painting-box
 * products, publishes one fly-to-warehouse effect per result, unassigns the slot's employees and
 * resets the slot. OnCommandAdded then applies the amounts to the product manager, routes
 * painting-box products through CreatePaintingBoxCommand instead, and raises per-product
 * statistics. Both OnCommandAdded and AddTransferData read lists that only exist once
 * ExecuteCommand has run.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Quatatia.Park.Factories;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Statistics;
using Quatatia.Modules.CavePaintings.Boxes;
using Quatatia.Modules.CavePaintings.Commands;

namespace GalsaNia.Quatatia.Modules.Items.Production.Commands
{
    public class CollectProductsForSlotCommand : AbstractCommand
    {
        private readonly IProductionSlot _slot;
        private List<ProductChanged> _changedProducts;
        /// <summary>
        /// Stays null unless a result carries painting-box template data; OnCommandAdded uses that
        /// null to choose its update path.
        /// </summary>
        private List<VOPaintingBox> _changedPaintingBoxes;
        private readonly GameEntity _entity;
        /// <summary>
        /// Work times returned by unassigning the slot's employees, sent to the server under
        /// "work_times".
        /// </summary>
        private IEnumerable<EmployeeWorkTime> _workTimes;

        public CollectProductsForSlotCommand(IProductionSlot slot, GameEntity entity)
        {
            _slot = slot;
            _entity = entity;
        }


        protected override void ExecuteCommand()
        {
            _changedProducts = new List<ProductChanged>();
            foreach (var productConversionEntry in _slot.ProductConversion.ProductResults)
            {
                if (productConversionEntry.Product.HasExtensionData<IPaintingBoxTemplate>())
                {
                    if (_changedPaintingBoxes == null)
                        _changedPaintingBoxes = new List<VOPaintingBox>();
                    // One box per produced unit: an entry with quantity 2 in a slot of quantity 3
                    // adds 6 boxes, each with the same id and template.
                    for (var i = 0; i < productConversionEntry.Quantity*_slot.Quantity; i++)
                    {
                        var paintingBoxTemplate = productConversionEntry.Product.GetExtensionData<IPaintingBoxTemplate>();
                        // The box id is the product id cast to MongoId, which is how
                        // OnCommandAdded later matches boxes back to their ProductChanged entry.
                        var changedPaintingBox = new VOPaintingBox { PaintingBoxId = (MongoId)productConversionEntry.Product.Id.Value, Template = paintingBoxTemplate };
                        _changedPaintingBoxes.Add(changedPaintingBox);
                    }
                }
                // Added for every result, painting boxes included, so statistics and the finished
                // message count them too.
                _changedProducts.Add(new ProductChanged { ProductId = productConversionEntry.Product.Id, Amount = productConversionEntry.Quantity*_slot.Quantity });                
            }

            foreach (var resultProduct in _slot.ProductConversion.ProductResults)
            {
                // The product's first category picks the warehouse drop point, so each result
                // product needs at least one category.
                var destinationUi = WarehouseWidget.GET_DROP_POSITION(resultProduct.Product.Categories[0]);
                // The entity's cell (X, Y) maps to world (X, 0, -Y) before it is converted to a
                // position in the pins UI layer.
                var sourceUi = WorldGUIUtils.World2UIPosition(new UnityEngine.Vector3(_entity.Spatial.Cell.X, 0, -_entity.Spatial.Cell.Y), "UI - Infos/Pins");
                var collectEffect = new CollectEffect(ProductUtils.GetProductImageSprite(resultProduct.Product), sourceUi, destinationUi, resultProduct.Quantity*_slot.Quantity);
                _messageBus.Publish(new EffectMessage(this, collectEffect));
            }

            // Finds the assignment module whose working place id matches the slot id; its
            // employees are freed and their work times kept for the transfer data.
            var workingPlaceAssignmentModule = _entity.GetModules<WorkingPlaceAssignmentModule>().FirstOrDefault(m => (MongoId)m.WorkingPlaceId == (string)_slot.Id);
            _workTimes = _employeeManager.UnassignAll(workingPlaceAssignmentModule.CurrentAssignedEmployees);

            // Cleanup the slot.
            _slot.ProductConversion = null;
            _slot.ProductConversionId = null;
            _slot.CompletionTime = null;
            _slot.Quantity = 0;
            _slot.Started = false;
            _slot.PotionIds = null;
            // Hides this entity's production info, then announces the collected amounts to
            // subscribers.
            _messageBus.Publish(new HideIngameInfoMessage(this, typeof(ProductionIngameInfo), _entity, true));
            _messageBus.Publish(new ProductionFinishedMessage(this, _changedProducts));
        }


        protected override void OnCommandAdded()
        {
            base.OnCommandAdded();
            // When boxes were produced, they are created through CreatePaintingBoxCommand and
            // their products are left out of the warehouse update, so they are not also added as
            // ordinary stock.
            if (_changedPaintingBoxes != null)
            {
                var createPaintingBoxCommand = new CreatePaintingBoxCommand(_changedPaintingBoxes);
                createPaintingBoxCommand.Execute();
                List<ProductChanged> changedDataProducts = new List<ProductChanged>();
                foreach (ProductChanged product in _changedProducts)
                {
                    // A product is dropped when any produced box has the same id; with results A
                    // and box B, only A reaches UpdateProducts.
                    if (!_changedPaintingBoxes.Any(b => b.PaintingBoxId.Equals(product.ProductId)))
                    {
                        changedDataProducts.Add(product);
                    }
                }
                _productManager.UpdateProducts(new ProductsChanged
                                               {
                                                   ProductsChange = changedDataProducts,
                                               });
            }
            else
            {
                _productManager.UpdateProducts(new ProductsChanged
                                               {
                                                   ProductsChange = _changedProducts,
                                               });
            }
                                               
            // Statistics are raised for all changed products, boxes included, under the key
            // "<productId>_produced" by the produced amount.
            foreach (ProductChanged productChanged in _changedProducts)
            {
                ServiceLocator.Instance.GetService<IStatistics>()
                    .IncrementStat(productChanged.ProductId + "_produced", productChanged.Amount);
            }
        }


        public override string CommandName
        {
            get { return "collectProductsSlot"; }
        }


        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("slot_id", _slot.Id);
            data.Add("building_instance_id", _slot.BuildingInstanceId);
            // Both lists are null until ExecuteCommand has filled them.
            data.Add("products", _changedProducts);
            data.Add("work_times", _workTimes);
        }
    }
}
