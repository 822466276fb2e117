/*
 * Factory contract that builds a GameEntity from a template id, from a plan id with optional park
 * object data, or from a VOParkObject. It also looks up a VOParkObjectTemplate by template id or
 * by plan id.
 */
namespace GalsaNia.Quatatia.Park.Factories {
  using Core.Game.Entities;
  using ValueObjects;
  
  
  public interface IQuataTiaEntityFactory {
    
    GameEntity CreateNewEntityByTemplateId(string templateId);
    
    GameEntity CreateNewEntityFromPlan(string planId, VOParkObject data = null);
    
    VOParkObjectTemplate GetTemplateByPlanID(string planId);
    
    VOParkObjectTemplate GetTemplate(string templateId);

    GameEntity CreateEntity(VOParkObject data);
  }
}
