/*
 * Holds the state of one repair slot as loaded from JSON: identity, building, completion time,
 * status flags, equipment slots and bonuses, plus the repairings queued in it. The queue is
 * created lazily and changed in place through AddRepairing and RemoveRepairingForEquipment.
 * HasAllResources and GetRequiredProducts both total each product's quantity over every queued
 * repairing's ProductSources. They compare that total with the player's stock from the product
 * manager, which they fetch from the service locator. One returns a yes or no, and the other
 * returns a row per product for the UI.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Repair
{
	public class VORepairSlot : IRepairSlot, IWorkingPlaceData
	{
		private List<IRepairing> _repairings;

		public VORepairSlot()
		{
		}

		public bool Locked { get; set;}

		[JsonProperty("_id")]
		public MongoId Id { get; set; }

		[JsonProperty("building_instance_id")]
		public string BuildingInstanceId { get; set; }

		[JsonProperty("product_repair_id")]
		public string RepairingId { get; set; }

		[JsonProperty("completion_time")]
		public EpochTime CompletionTime { get; set; }

		public bool Started { get; set; }

		public bool Unlocked { get; set; }

		public bool Planned { get; set; }

		public string LockInfoText { get; set; }

		[JsonProperty("equipment_slots")]
		public IEnumerable<VOEmployeeInventorySlot> EquipmentSlots { get; set; }

		/// <summary>
		/// The setter ignores its value, so the list can only be changed in place; it is created
		/// empty on first read.
		/// </summary>
		public List<IRepairing> Repairings 
		{
			get 
			{
				if (_repairings == null)
					_repairings = new List<IRepairing>();

				return _repairings;
			}
			set 
			{
			}
		}

		public void AddRepairing(IRepairing repairing)
		{
			Repairings.Add(repairing);
		}

		public void RemoveRepairingForEquipment(string equipmentId)
		{
			// Removes only the first repairing for that equipment id; nothing happens when none
			// matches.
			var rep = Repairings.FirstOrDefault(r => r.EquipmentId == equipmentId);
			if (rep != null)
				Repairings.Remove(rep);
		}

		[JsonProperty("unlocked_equipmentslots")]
		public int UnlockedEquipmentSlots { get; set; }

        public bool MayRepair
        {
            // A slot may take a repair only while it is neither started nor locked.
            get { return !Started && !Locked; }
        }

        public IPrice GetAcceleratePrice(IPrice basePrice)
        {
            // Returns a new price with the base price's currency and amount, unchanged by the
            // slot.
            return new VOPrice()
            {
                Currency = basePrice.Currency,
                Amount = basePrice.Amount
            };
        }

		public bool HasAllResources
		{
			get
			{
                // Needed quantities are summed per product id across repairings. For example, two
                // repairings each needing 3 of one product need 6, so owning 5 returns false. With
                // no queued repairings the result is true.
                var productNeeded = new Dictionary<string, int>();
                foreach (var rep in Repairings)
                {
                    foreach (var entry in rep.ProductSources)
                    {
                        if (!productNeeded.ContainsKey(entry.Product.Id.Value))
                        {
                            productNeeded.Add(entry.Product.Id.Value, entry.Quantity);
                        }
                        else
                        {
                            productNeeded[entry.Product.Id.Value] += entry.Quantity;
                        }
                    }
                }
                
                // Stops at the first product whose owned count is below its total.
                foreach (var key in productNeeded.Keys)
                {
                    var manager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<Modules.Items.Products.IProductManager>();
                    var productCount = manager.GetProductCount(key);
                    if (productCount < productNeeded[key])
                    {
                        return false;
                    }
                }
                
                return true;
            }
		}
        
        public List<ProductUserCount> GetRequiredProducts()
        {
	        var manager = GalsaNia.Core.Service.ServiceLocator.Instance
		        .GetService<Modules.Items.Products.IProductManager>();
            var products = new List<ProductUserCount>();

            Dictionary<string, int> productNeeded = new Dictionary<string, int>();
            foreach (var repairing in Repairings)
            {
                foreach (var source in repairing.ProductSources)
                {
                    if (!productNeeded.ContainsKey(source.Product.Id.Value))
                    {
                        productNeeded.Add(source.Product.Id.Value, source.Quantity);
                    }
                    else
                    {
                        productNeeded[source.Product.Id.Value] += source.Quantity;
                    }
                }
            }

            // Builds one row per distinct product with its template, owned count and total needed;
            // with no repairings the list is empty.
            foreach (var prodId in productNeeded.Keys)
            {
                products.Add(new ProductUserCount
                {
                    Product = manager.GetTemplate(prodId),
                    UserCount = manager.GetProductCount(prodId),
                    Count = productNeeded[prodId]
                });
            }
            
            return products;
        }

        [JsonProperty("work_bonus")]
		public float WorkBonus { get; set; }

        public float DropBonus { get; set; }

        [JsonProperty("working_option")]
        public int? WorkingOption { get; set; }
	}
}
