/*
 * Keeps extension data objects in a private list and looks them up by type. AddExtensionData
 * checks with List.Contains, which compares by Equals and not by type, so a second distinct
 * instance of the same type is accepted while re-adding an equal one throws.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.ValueObjects.ExtensionData
{
    public abstract class AbstractExtensionDataProvider<TData> : IExtensionDataProvider
        where TData : IExtensionData
    {
        readonly List<IExtensionData> _data = new List<IExtensionData>();

        protected AbstractExtensionDataProvider()
        {
        }

        public virtual void AddExtensionData(TData data)
        {
            if (!_data.Contains(data))
            {
                _data.Add(data);
            }
            else
            {
                throw new Exception(string.Format("already added extension data of type: {0}", data.GetType()));
            }
        }

        /// <summary>
        /// Both lookups scan in insertion order using IsInstanceOfType, so an interface or base
        /// type matches the first fitting instance. GetExtensionData returns default(T) when
        /// nothing matches.
        /// </summary>
        public bool HasExtensionData<T>()
        {
            foreach (IExtensionData data in _data)
            {
                if (typeof(T).IsInstanceOfType(data))
                {
                    return true;
                }
            }

            return false;
        }

        public T GetExtensionData<T>()
        {
            foreach (IExtensionData data in _data)
            {
                if (typeof(T).IsInstanceOfType(data))
                {
                    return (T)data;
                }
            }

            return default(T);
        }
    }
}
