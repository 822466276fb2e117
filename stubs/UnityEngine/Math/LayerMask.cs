// Part of the Unity engine stand-in: LayerMask; the built-in layers plus project layers numbered from 8 as they are first named.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly List<string> _names = new List<string>
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
		};

		private int _mask;

		public int value { get { return _mask; } set { _mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask._mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { _mask = intVal }; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (_names)
			{
				int index = _names.IndexOf(layerName);
				if (index >= 0) return index;
				if (_names.Count >= 32) return -1;
				_names.Add(layerName);
				return _names.Count - 1;
			}
		}

		public static string LayerToName(int layer)
		{
			lock (_names) return layer >= 0 && layer < _names.Count ? _names[layer] : "";
		}
	}
}
