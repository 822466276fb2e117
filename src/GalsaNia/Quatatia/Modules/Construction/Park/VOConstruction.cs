/*
 * Holds the saved state of one construction site: its plan id, which doubles as TemplateId,
 * completion time, bonuses, working option and per-product resource progress, and prices speeding
 * it up.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Construction.Park {
	public class VOConstruction : VOParkObject, IWorkingPlaceData {

		public string construction_plan_id { get; set; }

		[JsonProperty("work_finished_time")]
		public EpochTime CompletionTime { get; set; }

		public override string TemplateId {
			get { return construction_plan_id; }
		}

		public bool may_finish { get; set; }

		[JsonProperty("work_bonus")]
		public float WorkBonus { get; set; }

		public float DropBonus { get; set; }

		[JsonProperty("working_option")]
		public int? WorkingOption { get; set; }
		public List<VOConstructionResource> Resources { get; set; }

		/// <summary>
		/// Charges per started hour: remaining seconds, or the fallback duration when no completion
		/// time is set, are rounded up to whole hours and multiplied by the base amount, e.g. 5400
		/// s left gives ceil(1.5) = 2, so twice the base amount in the same currency.
		/// </summary>
		public IPrice GetAcceleratePrice(IPrice basePrice, float fallbackWorkDuration) {
			return new VOPrice {
				Currency = basePrice.Currency,
				Amount = CompletionTime != null ? ((uint)Math.Ceiling(CompletionTime.GetRemainingSeconds() / 60d / 60d)) * basePrice.Amount : ((uint)(Math.Ceiling((fallbackWorkDuration / 60f / 60f)) * basePrice.Amount))
			};
		}
	}

	public class VOConstructionResource {
		public string product_id { get; set; }
		public int needed { get; set; }
		public int count { get; set; }
		public int processed { get; set; }
	}
}
