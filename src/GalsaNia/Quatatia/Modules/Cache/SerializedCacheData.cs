/*
 * CacheData made binary-serializable by writing its three fields under fixed names.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cache
{
	[Serializable()]
	public class SerializedCacheData<T> : CacheData<T>, ISerializable
	{
		public SerializedCacheData()
		{			
		}

		//Deserialize
		public SerializedCacheData(SerializationInfo info, StreamingContext ctxt)
		{
			Identifier = (string)info.GetValue( "Identifier", typeof( string ) );
			// These names must match those used in GetObjectData, or reading existing files fails.
			// Data can only round-trip if T itself is serializable.
			Data = (T)info.GetValue( "Data", typeof( T ) );
			Checksum = (string)info.GetValue( "Checksum", typeof( string ) );
		}

		//Serialize
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue( "Identifier", Identifier );
			info.AddValue( "Data", Data );
			info.AddValue( "Checksum", Checksum );
		}
	}
}
