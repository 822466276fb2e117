// Part of the Unity engine stand-in: AssetBundle; a downloaded bundle is not read, so it holds no assets.
namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		internal AssetBundle() { }

		public Object[] LoadAllAssets() { return new Object[0]; }
	}
}
