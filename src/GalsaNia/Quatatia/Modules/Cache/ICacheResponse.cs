/*
 * Cache reply that holds a checksum and whether it matched.
 */
namespace GalsaNia.Quatatia.Modules.Cache
{
    public interface ICacheResponse
    {
        bool ChecksumMatches {
            get;
            set;
        }
        string Checksum {
            get;
            set;
        }
    }
}
