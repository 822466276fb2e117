/*
 * Catalogue and control for research. It looks up researches by id, by building, and by building
 * plus evolution level, reports finished ids and evolution level bounds per building, and starts
 * or cancels a research in a slot of a building entity.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Research
{
  public interface IResearchManager
  {
    /// <summary>
    /// One flag for the whole manager, not per slot or building.
    /// </summary>
    bool IsResearching { get; }

    IResearch GetResearch(string researchId);

    void StartResearch(IResearchSlot slot, GameEntity building);

    /// <summary>
    /// Takes slot data as raw JSON tokens.
    /// </summary>
    void UpdateResearchSlots(List<JToken> slots);

    IEnumerable<ProductCount> GetMissingProducts(IResearch research);

    IEnumerable<IResearch> GetResearchesForBuilding(string buildingTemplateId);

    IEnumerable<IResearch> GetResearchesForBuildingAndEvoLevel(string buildingTemplateId, int evoLevel);

    IEnumerable<IResearch> GetRequiredResearchesForConstruction(string id);

    bool IsResearchFinished(MongoId identifier);

    /// <summary>
    /// Paired with GetMinEvoLevelForBuilding to give the evolution level range of a building
    /// template.
    /// </summary>
    int GetMaxEvoLevelForBuilding(string buildingTemplateId);

    int GetMinEvoLevelForBuilding(string buildingTemplateId);

    void OpenResearchWindow();

    void CancelResearch(IResearchSlot slot, GameEntity building, bool showConfirmation);
  }
}
