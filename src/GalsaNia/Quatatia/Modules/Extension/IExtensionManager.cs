/*
 * Declares the park extension service, loaded as a graph. It looks up extensions and their
 * definitions by id, applies an extension to the park, and says whether a grid position is
 * unlocked or which definition contains it. It gives accessible bounds around a position and lists
 * material supplier respawn infos overall and for the user; SetPark hands it the park.
 */
using System.Collections.Generic;

using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.MaterialSupplier;


namespace GalsaNia.Quatatia.Modules.Extension
{
    public interface IExtensionManager : GalsaNia.Core.Resources.IGraphLoader
    {
        IParkExtension GetExtension(MongoId extensionId);

        void ExtendPark(ExtensionBuildingDataProvider extensionProvider);

        bool HasUserExtension(string extensionId);

        IEnumerable<IParkExtension> GetUserExtensions();

        bool IsPositionUnlocked(int x, int y);

        ExtensionDef GetExtensionDef(MongoId id);

        ExtensionDef GetDefContainingPosition(int x, int y);

        Rectangle2D GetAccessibleBounds(int x, int y);

        void SetPark(IPark park);

        IEnumerable<VOMaterialSupplierRespawnInfo> GetMaterialSupplierRespawnInfos();

        IEnumerable<VOMaterialSupplierRespawnInfo> GetMaterialSupplierRespawnInfosForUser();
    }
}
