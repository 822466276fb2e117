/*
 * Reads and increments named float statistics; an increment defaults to 1.
 */
namespace GalsaNia.Quatatia.Modules.Statistics
{
  public interface IStatistics
  {
    float GetStatValue(string statName);
    void IncrementStat(string statName, float amount = 1);
  }
}
