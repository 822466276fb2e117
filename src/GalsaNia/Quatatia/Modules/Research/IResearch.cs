/*
 * Template for a research: its building, evolution level, duration, product inputs, prerequisite
 * research ids and settable rewards. As an IWorkingPlaceTemplate, it also carries working-place
 * template data.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Rewards;

namespace GalsaNia.Quatatia.Modules.Research
{
  public interface IResearch : IWorkingPlaceTemplate
  {
    string BuildingId { get; }
    int Duration { get; }
    int EvoLevel { get; }
    MongoId Id { get; }
    IEnumerable<IProductConversionEntry> ProductSources { get; }
    List<MongoId> PrerequisiteIdentifiers { get; }
    VOReward[] Rewards { get; set; }
  }
}
