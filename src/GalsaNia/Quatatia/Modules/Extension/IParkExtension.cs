/*
 * Describes one park extension: its id, duration, product cost list, energy cost, evolution level
 * and material supplier respawn infos.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Modules.Extension
{
    public interface IParkExtension
    {
        MongoId id { get; }
        int Duration { get; }
        List<VOProductCostEntry> Cost { get; }
        int EnergyCost { get; }
        int EvoLevel { get; }
        List<VOMaterialSupplierRespawnInfo> RespawnInfos { get; }
    }
}
