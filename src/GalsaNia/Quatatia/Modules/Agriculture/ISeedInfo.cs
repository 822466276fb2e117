/*
 * Seed data combining the product, working place, acceleration and extension contracts, with
 * growth duration and skin; HarvestResults is read from the JSON key harvest_results through
 * Newtonsoft.Json.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Agriculture
{
    public interface ISeedInfo : IProductTemplateExtension, IWorkingPlaceTemplate, Alvario.IAccelerateable, IExtensionData
    {
        int GrowthDuration { get; }

        [JsonProperty("harvest_results")]
        List<VOHarvestResult> HarvestResults { get; }

        string Skin { get; }
    }
}
