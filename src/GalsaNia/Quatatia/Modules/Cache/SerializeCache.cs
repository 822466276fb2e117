/*
 * File-backed cache that stores each entry in its own file with BinaryFormatter. The folder
 * defaults to persistentDataPath unless one is passed in.
 */
using System.IO;
using UnityEngine;
using GalsaNia.Core.Utils;
using System.Runtime.Serialization.Formatters.Binary;

namespace GalsaNia.Quatatia.Modules.Cache
{
	public class SerializeCache<DataType> : AbstractCache<DataType, SerializedCacheData<DataType>>
	{
		public SerializeCache(string cacheName)
			: base(cacheName)
		{
		}

		public SerializeCache(string cacheName, string folder)
			: base(cacheName, folder)
		{
		}

		protected override SerializedCacheData<DataType> CreateData(string identifier, DataType data, string checkSum)
		{
			return new SerializedCacheData<DataType>() { Checksum = checkSum, Data = data, Identifier = identifier };
		}

		protected override void InternalWrite(string identifier, SerializedCacheData<DataType> data)
		{			

			// FileMode.Create truncates an existing file, so rewriting an identifier replaces the
			// whole entry.
			using (Stream stream = File.Open(GetFileName(identifier), FileMode.Create))
			{
				BinaryFormatter bformatter = new BinaryFormatter();
				bformatter.Serialize(stream, data);
			}
		}

		protected override SerializedCacheData<DataType> InternalRead(string identifier)
		{
			// FileMode.Open throws if the file disappeared after HasData recorded it as present.
			// AbstractCache.Read then clears the entry and returns null.
			using (Stream stream = File.Open(GetFileName(identifier), FileMode.Open))
			{
				BinaryFormatter bformatter = new BinaryFormatter();								
				var data = (SerializedCacheData<DataType>)bformatter.Deserialize(stream);			
				return data;
			}
		}	
	}
}
