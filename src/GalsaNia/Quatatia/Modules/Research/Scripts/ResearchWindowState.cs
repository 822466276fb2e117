/*
 * The two modes of the research window: research or upgrade.
 */
namespace GalsaNia.Quatatia.Modules.Research.Scripts
{
  public enum ResearchWindowState
  {
    Research,
    Upgrade
  }
}
