/*
 * Read-only cache over data bundled as Unity Resources TextAssets under a Cache path and
 * deserialized with BinaryFormatter. While caching is on, HasData always reports present, so Read
 * sends any identifier not already in memory to InternalRead. Writes only log a warning, and
 * clearing does nothing. SuccessfullyUsed records that at least one deserialization succeeded.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GalsaNia.Core.Utils;
using UnityEngine;
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Quatatia.Modules.Cache
{
	public class InternalCache<DataType> : SerializeCache<DataType>
	{
		public InternalCache(string cacheName)
			: base(cacheName, "Cache")
		{
		}

		public bool SuccessfullyUsed { get; set; }

		public override bool HasData(string identifier)
		{
			if (!AbstractCache<DataType, SerializedCacheData<DataType>>.USE_CACHING)
			{
				return false;
			}
			return true;
		}

		protected override void InternalWrite(string identifier, SerializedCacheData<DataType> data)
		{
			Logger.Log("[Cache]Internal cache not writable. Tried to write to internal cache: " + identifier, LogLevel.Warning);
		}

		protected override SerializedCacheData<DataType> InternalRead(string identifier)
		{
			string fileName = GetFileName(identifier);
			Logger.Log("[Cache]Trying to read data from internal cache: " + fileName, LogLevel.Debug);

			// If no TextAsset exists at this path the cast yields null and the next line throws.
			// AbstractCache.Read catches that and returns null.
			TextAsset byteDataFromResources = Resources.Load(fileName) as TextAsset;
			MemoryStream stream = new MemoryStream(byteDataFromResources.bytes);

			try
			{
				BinaryFormatter formatter = new BinaryFormatter();
				var data = (SerializedCacheData<DataType>)formatter.Deserialize(stream);

				stream.Close();
				stream.Dispose();

				SuccessfullyUsed = true;
				return data;
			}
			catch (System.Exception e)
			{
				stream.Close();
				stream.Dispose();

				// Rethrown so AbstractCache.Read logs the error and reports a miss.
				throw e;
			}

		}

		protected override string GetFileName(string identifier)
		{
			// Joined with a forward slash, which is the separator form Resources.Load paths use.
			return _folder + "/" + _cacheName + "_" + identifier;
		}

		protected override void ClearCache(string identifier)
		{
			/*no*/
		}
	}
}
