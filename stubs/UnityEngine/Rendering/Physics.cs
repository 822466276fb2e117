// Part of the Unity engine stand-in: colliders, which only keep their shape; nothing is simulated.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		/// <summary>
		/// enabled is ignored here, unlike Unity, which gives empty bounds for a disabled collider.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				if (transform == null) return new Bounds(LocalCenter, LocalSize);
				Vector3 scale = transform.lossyScale;
				Vector3 size = Vector3.Scale(LocalSize, scale);
				return new Bounds(transform.position + transform.rotation * Vector3.Scale(LocalCenter, scale), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
			}
		}

		protected virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		protected virtual Vector3 LocalSize { get { return Vector3.zero; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		protected override Vector3 LocalCenter { get { return center; } }
		protected override Vector3 LocalSize { get { return size; } }
	}
}
