// Part of the Unity engine stand-in: the AsyncOperation a coroutine yields while a UnityWebRequest runs.
namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

		public UnityWebRequest webRequest { get; private set; }
		public override bool isDone { get { return webRequest.isDone; } }
		public override float progress { get { return webRequest.downloadProgress; } }
	}
}
