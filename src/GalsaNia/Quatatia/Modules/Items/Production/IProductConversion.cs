/*
 * Describes converting source products into result products for a building. It is both a working
 * place template and accelerateable. It carries an id, product id, duration, upgrade stage,
 * evolution level, an inactive flag and a time challenge id, and lists its source and result
 * entries with quantities.
 */
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Mongo;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public interface IProductConversion : IWorkingPlaceTemplate, Alvario.IAccelerateable
    {
        string               BuildingId             { get; }
        int                  Duration               { get; }
        MongoId              Id                     { get; }
        int                  UpgradeStage           { get; }
        int                  Evolevel               { get; }

        string               ProductId              { get; }
        IEnumerable<IProductConversionEntry> ProductSources       { get; }
        IEnumerable<IProductConversionEntry> ProductResults       { get; }
        bool                 InActive               { get; }
        string               TimeChallengeId        { get; }
    }
}
