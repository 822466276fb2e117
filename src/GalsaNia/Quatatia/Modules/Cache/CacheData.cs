/*
 * Plain entry pairing cached data with its identifier and checksum.
 */
namespace GalsaNia.Quatatia.Modules.Cache
{
	public class CacheData<T>
	{
		public string Identifier;
		public T Data;
		public string Checksum;
	}
}
