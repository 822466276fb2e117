// Part of the Unity engine stand-in: AssetBundle; a downloaded bundle's file is not read: the assets that the built
// bundles would hold are the host's, held by name, and a bundle gives them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

		internal AssetBundle() { }

		// An asset of the host's that the bundles hold, under its name.
		public static void Hold(Object asset) { _assets[asset.name] = asset; }

		public Object[] LoadAllAssets() { return _assets.Values.ToArray(); }
	}
}
