/*
 * Extends a production with slot state: completion time, work bonus, building instance, id,
 * conversion id, type, price, batch size, started and planned flags, and a potion id list.
 * GetAcceleratePrice derives an accelerate price from a given base price.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using System.Collections.Generic;
namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public interface IProductionSlot : IProduction
    {
        EpochTime CompletionTime { get; set; }
        float WorkBonus { get; set; }

        string BuildingInstanceId { get; }
        MongoId Id { get; }
        
        MongoId ProductConversionId { get; set; }
        ProductionSlotType Type    { get; }
        VOPrice Price { get; }
        int MaxProduction { get; set; }     // Batchsize
        bool Started { get; set; }
        bool Planned { get; set; }          // Job is planned or maximum amount of jobs reached.
        List<string> PotionIds { get; set; }
        IPrice GetAcceleratePrice(IPrice basePrice);
    }
}
