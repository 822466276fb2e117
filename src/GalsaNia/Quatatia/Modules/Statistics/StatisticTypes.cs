/*
 * String constants for statistic names or name parts. Most begin with an underscore, while
 * TYPE_PRAY, TYPE_BABIES_BORN and UNKNOWN do not.
 */
namespace GalsaNia.Quatatia.Modules.Statistics
{
    public class StatisticTypes
    {
        public const string UNKNOWN = "unknown";
        public const string TYPE_BUILT = "_built";
        public const string TYPE_PRODUCE = "_produced";
        public const string TYPE_COLLECT = "_collected";
        public const string TYPE_RESEARCH = "_researched";
        public const string TYPE_PRAY = "prayed";
        public const string TYPE_UPGRADE = "_upgraded";

        //world events
        public const string TYPE_BABIES_BORN = "babies_born";

    }
}
