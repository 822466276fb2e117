/*
 * Provides a two-level cache keyed by a string identifier: an in-memory dictionary in front of
 * files named cacheName_identifier in a folder, which defaults to Unity's persistentDataPath.
 * Subclasses decide how entries are built, written and read. Write stores through both levels.
 * Read serves memory first, falls back to InternalRead and memoizes the result. A second
 * dictionary remembers file-existence checks so HasData avoids repeated disk probes, and the
 * static USE_CACHING switch turns every public operation into a no-op or a miss.
 */
using GalsaNia.Core.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Quatatia.Modules.Cache
{
	public abstract class AbstractCache<DataType, CacheType> where CacheType : CacheData<DataType>
	{
		/// <summary>
		/// Static fields are per closed generic type, so toggling this for one pair of type
		/// arguments leaves caches with other type arguments unaffected.
		/// </summary>
		public static bool USE_CACHING = true;
		protected string _cacheName;
		protected string _folder;
		Dictionary<string, CacheType> _data;
		/// <summary>
		/// Maps an identifier to whether its file exists. A stored false makes HasData report a
		/// miss without touching the disk until SetData flips it to true.
		/// </summary>
		Dictionary<string, bool> _existingFiles;

		public AbstractCache(string cacheName)
			: this(cacheName, Application.persistentDataPath)
		{
		}

		public AbstractCache(string cacheName, string folder)
		{
			_cacheName = cacheName;
			_data = new Dictionary<string, CacheType>();
			_existingFiles = new Dictionary<string, bool>();
			_folder = folder;
		}

		public void Write(string identifier, DataType data, string checkSum)
		{			
			if (!USE_CACHING)
			{
				return;
			}

			var dataInCache = CreateData(identifier, data, checkSum);

			// Storage is written before memory, so if InternalWrite throws, the in-memory entry is
			// left unchanged.
			InternalWrite(identifier, dataInCache);
			SetData(identifier, dataInCache);

		}

		protected abstract CacheType CreateData(string identifier, DataType data, string checkSum);

		protected abstract void InternalWrite(string identifier, CacheType data);

		public virtual bool HasData(string identifier)
		{			
			if (!USE_CACHING)
			{
				return false;
			}

			// An identifier already held in memory counts as present without any file check.
			if (!_data.ContainsKey(identifier))
			{				
				if (_existingFiles.ContainsKey(identifier))
				{
					return _existingFiles[identifier];
				}

				if (!File.Exists(GetFileName(identifier)))
				{
					Logger.Log("[Cache]File does not exist: " + GetFileName(identifier), LogLevel.Debug);
					_existingFiles[identifier] = false;
					return false;
				}
				else
				{
					_existingFiles[identifier] = true;

					Logger.Log("[Cache]File exists: " + GetFileName(identifier), LogLevel.Debug);
				}
			}
			

			return true;
		}

		public CacheType Read(string identifier)
		{
			if (!USE_CACHING)
			{
				return default(CacheType);
			}

			if (!HasData(identifier))
			{
				return default(CacheType);
			}

			if (_data.ContainsKey(identifier))
			{
				return _data[identifier];
			}

			Logger.Log("[Cache]start reading " + identifier + "...", LogLevel.Debug);
			Stopwatch watch = new Stopwatch();
			watch.Start();

			CacheType result;
			try
			{
				result = InternalRead(identifier);
			}
			catch (Exception ex)
			{
				Logger.Log("[Cache]Error during reading - trying to delete cache, now: " + ex.Message, LogLevel.Warning);
				// Deletes the unreadable file and marks it absent, so later calls miss instead of
				// failing again.
				ClearCache(identifier);
				return default(CacheType);
			}

			Logger.Log("[Cache]reading " + identifier + " done. Took " + watch.ElapsedMilliseconds + "ms", LogLevel.Debug);
			watch.Stop();
			watch = null;

			// Memoized, so later Reads of the same identifier skip deserialization.
			SetData(identifier, result);

			return result;
		}

		protected abstract CacheType InternalRead(string identifier);

		public string GetChecksum(string identifier)
		{
			if (HasData(identifier))
			{
				CacheType cachedData = Read(identifier);
				// Read returns null on a miss or a failed read, hence the check.
				if (cachedData != null)
				{
					return cachedData.Checksum;
				}
			}

			return null;
		}		

		private void SetData(string identifier, CacheType data)
		{
			_data[identifier] = data;
			_existingFiles[identifier] = true;
		}

		protected virtual void ClearCache(string identifier)
		{
			File.Delete(GetFileName(identifier));
			_data.Remove(identifier);
			_existingFiles[identifier] = false;
		}

		protected virtual string GetFileName(string identifier)
		{
			return Path.Combine(_folder, _cacheName + "_" + identifier);
		}
	}


}
