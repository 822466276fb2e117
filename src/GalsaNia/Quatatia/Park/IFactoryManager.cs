using System;
using GalsaNia.Core;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Employees;

namespace GalsaNia.Quatatia.Park
{
  /// <summary>
  /// Makes park entities from construction plans, templates or data.
  /// </summary>
  public interface IFactoryManager
  {
    string GetPlanIdForTemplateId(string templateId);

    VOParkObjectTemplate GetConstructionPlanResult(IConstructionPlan plan);

    /// <summary>
    /// Creates, a new GameEntity, but does not add it to the park!
    /// Only when given a Data Object, the GameEntity gets committed to Park
    /// If no Data Object is given, use CommitEntityCreation to make Entity permanent
    /// </summary>
    /// <param name="plan">Plan.</param>
    /// <param name="data">Data.</param>
    GameEntity CreateNewEntityFromPlan(IConstructionPlan plan, VOParkObject data = null);

    GameEntity CreateNewPetFromTemplateId(string templateId);

    /// <summary>
    /// Makes a construction entity for the plan.
    /// </summary>
    GameEntity CreateNewConstructionFromPlan(IConstructionPlan plan);

    /// <summary>
    /// Creates, a new GameEntity, but does not add it to the park!
    /// </summary>
    /// <param name="data">Data.</param>
    GameEntity CreateEntity(VOParkObject data);

    /// <summary>
    /// Like CreateEntity, but also adds the entity to the park.
    /// </summary>
    GameEntity CreateEntityAndAdd(VOParkObject data);

    /// <summary>
    /// Returns the factory registered for type T.
    /// </summary>
    T GetFactory<T>();
    WorkerFactory GetWorkerFactory();
  }
}
