/*
 * Contract of the construction service: it lists the plans and fetches one by id, starts a
 * construction from its data provider, turns a finished construction into a GameEntity, reports
 * the products still missing for a construction as ProductCount entries, and creates a
 * construction from a template id at an origin cell.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Construction.Park;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Settings;

namespace GalsaNia.Quatatia.Modules.Construction
{
    public interface IConstructionManager
    {
        IEnumerable<IConstructionPlan> ConstructionPlans { get; }
        GameEntity ConstructionFinished(ConstructionDataProvider constructionDataProvider);
        IConstructionPlan GetPlan(string planId);
        /// <summary>
        /// showResourceEffect defaults to true, so a caller must pass false to start a construction
        /// without the resource effect.
        /// </summary>
        void StartConstruction(ConstructionDataProvider construction, bool showResourceEffect = true);
        IEnumerable<ProductCount> GetMissingProducts(VOConstruction construction);
        GameEntity CreateConstructionForFree(string templateId, Cell origin);
    }
}
