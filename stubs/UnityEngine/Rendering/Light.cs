// Part of the Unity engine stand-in: Light, which lights nothing and keeps its settings.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
	}
}
