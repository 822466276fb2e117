// Part of the Unity engine stand-in: Renderer and its kinds; they draw nothing and keep their materials and bounds.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] _sharedMaterials = new Material[0];
		private int _materialsOwner;
		private Bounds? _bounds;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }

		// World bounds: a set value, else the local bounds (mesh) around the transform's position.
		public Bounds bounds
		{
			get
			{
				if (_bounds.HasValue) return _bounds.Value;
				Vector3 position = transform != null ? transform.position : Vector3.zero;
				Bounds local = LocalBounds;
				return new Bounds(position + local.center, local.size);
			}
			set { _bounds = value; }
		}

		protected virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		public Material sharedMaterial
		{
			get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
			set { SetFirst(value); _materialsOwner = 0; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])_sharedMaterials.Clone(); }
			set { _sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; _materialsOwner = 0; }
		}

		// Like Unity, the first access gives this renderer its own copies of the shared materials (a clone of the object copies again).
		public Material material
		{
			get
			{
				if (_sharedMaterials.Length == 0) SetFirst(new Material(Shader.Find("Standard")));
				MakeOwn();
				return _sharedMaterials[0];
			}
			set { SetFirst(value); _materialsOwner = 0; }
		}

		public Material[] materials
		{
			get { MakeOwn(); return (Material[])_sharedMaterials.Clone(); }
			set { _sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; _materialsOwner = GetInstanceID(); }
		}

		private void SetFirst(Material value)
		{
			if (_sharedMaterials.Length == 0) _sharedMaterials = new Material[1];
			_sharedMaterials[0] = value;
		}

		private void MakeOwn()
		{
			if (_materialsOwner == GetInstanceID()) return;
			var own = new Material[_sharedMaterials.Length];
			for (int i = 0; i < own.Length; i++)
				if (_sharedMaterials[i] != null) own[i] = new Material(_sharedMaterials[i]) { name = _sharedMaterials[i].name + " (Instance)" };
			_sharedMaterials = own;
			_materialsOwner = GetInstanceID();
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }

		protected override Bounds LocalBounds { get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds; } }
	}
}
