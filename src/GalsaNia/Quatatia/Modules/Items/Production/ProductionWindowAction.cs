/*
 * Window action holding what a production window is opened with: the building's data provider, the
 * starting window state (Selection unless given) and an optional preselected product conversion.
 * All three are set once in the constructor and can only be read from outside.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Park.Commands;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionWindowAction : BaseWindowAction
    {
        /// <summary>
        /// The optional arguments let callers pass only the building; the conversion then stays
        /// null.
        /// </summary>
        public ProductionWindowAction(BuildingDataProvider buildingData, Scripts.ProductionWindowState windowState = Scripts.ProductionWindowState.Selection, IProductConversion selectedProductConversion = null)
        {
            this.BuildingData = buildingData;
            this.WindowState = windowState;
            this.SelectedProductConversion = selectedProductConversion;
        }

        public BuildingDataProvider BuildingData
        {
            get;
            private set;
        }

        public Scripts.ProductionWindowState WindowState
        {
            get;
            private set;
        }

        public IProductConversion SelectedProductConversion
        {
            get;
            private set;
        }
    }
}
