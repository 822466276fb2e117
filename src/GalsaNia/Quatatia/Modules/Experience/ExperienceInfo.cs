/*
 * Copies the four values of another IExperienceInfo at construction and exposes them read-only, so
 * later changes to the source leave the copy unchanged.
 */
namespace GalsaNia.Quatatia.Modules.Experience
{
    public class ExperienceInfo : IExperienceInfo
    {
        public ExperienceInfo(IExperienceInfo info)
        {
            Current = info.Current;
            Max = info.Max;
            Points = info.Points;
            Level = info.Level;
        }

        public ulong Current { get; private set; }

        public ulong Max { get; private set; }

        public ulong Points { get; private set; }

        public uint Level { get; private set; }
    }
}
