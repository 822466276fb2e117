/*
 * Cache that stores each entry as text produced by Converter, in a file under the persistent data
 * path.
 */
using static GalsaNia.Core.WebServices.RemoteServices;
using System;
using System.Text;
using System.IO;
using UnityEngine;
using GalsaNia.Core.Utils;

namespace GalsaNia.Quatatia.Modules.Cache
{
	public class JsonCache<DataType> : AbstractCache<DataType, CacheData<DataType>>
	{
		public JsonCache(string cacheName)
			: base(cacheName)
		{
		}

		protected override CacheData<DataType> CreateData(string identifier, DataType data, string checkSum)
		{
			return new CacheData<DataType>() { Checksum = checkSum, Data = data, Identifier = identifier };
		}

		protected override void InternalWrite(string identifier, CacheData<DataType> data)
		{
			var serializedData = Converter.SerializeObject(data);
			// The same text is also stored in PlayerPrefs, keyed by the file path. InternalRead
			// reads only the file, never PlayerPrefs.
			PlayerPrefs.SetString(GetFileName(identifier), serializedData);

			File.WriteAllText(GetFileName(identifier), serializedData, Encoding.UTF8);
		}

		protected override CacheData<DataType> InternalRead(string identifier)
		{
			var serializedData = File.ReadAllText(GetFileName(identifier), Encoding.UTF8);
			// Throws if the file is missing or its text cannot be converted. AbstractCache.Read
			// then deletes the file and returns null.
			return (CacheData<DataType>)Converter.DeserializeObject<CacheData<DataType>>(serializedData);
		}


	}
}
