/*
 * Looks up product conversions per building, by id or by product template. It reports which
 * products are missing for a quantity of a conversion, which defaults to one. It starts, cancels
 * or accelerates production slots, with a flag on cancel asking for confirmation, and takes slot
 * updates as raw JSON tokens.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Items.Products;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public interface IProductionManager
    {
        IEnumerable<IProductConversion>      GetProductConversionsForBuilding( string buildingTemplateId );
        IProductConversion               GetConversion( string productConversionId );
        void UpdateProductionSlots( List<Newtonsoft.Json.Linq.JToken> slots );
        IProductConversion               GetConversion( IProductTemplate template );
        IEnumerable<ProductCount>        GetMissingProducts( IProductConversion conversion, int quantity = 1 );
        void CancelProduction(IProductionSlot slot, GameEntity building, bool showConfirmation);
        void StartProduction(IProductionSlot slot, GameEntity building);
        void AccelerateProduction(IProductionSlot slot);
    }
}
