/*
 * Tooltip setup: a prefab name and its trigger.
 */
namespace GalsaNia.Quatatia.Modules.ToolTips
{
  public interface IToolTipConfig
  {
    string PrefabName { get; }
    BaseToolTipTrigger Trigger { get; }
  }
}
