// Part of the Unity engine stand-in: Mesh as plain arrays, and the vertex structs BoneWeight, CombineInstance and UIVertex.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

	public struct BoneWeight
	{
		public float weight0, weight1, weight2, weight3;
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Vector4 tangent;
		public Color32 color;
		public Vector4 uv0;
		public Vector4 uv1;
		public Vector4 uv2;
		public Vector4 uv3;

		public static UIVertex simpleVert
		{
			get
			{
				return new UIVertex
				{
					position = Vector3.zero, normal = Vector3.back, tangent = new Vector4(1f, 0f, 0f, -1f),
					color = new Color32(255, 255, 255, 255), uv0 = Vector4.zero, uv1 = Vector4.zero, uv2 = Vector4.zero, uv3 = Vector4.zero,
				};
			}
		}
	}

	public sealed class Mesh : Object
	{
		/// <summary>
		/// This stub returns the stored array itself, so editing an element changes the mesh,
		/// unlike Unity, whose array getters return a copy.
		/// </summary>
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int vertexCount { get { return vertices.Length; } }
		/// <summary>
		/// Indices are not checked against vertexCount here, unlike Unity, which rejects triangles
		/// that point past the vertices.
		/// </summary>
		public int[] triangles { get; set; } = new int[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
		public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
		public Bounds bounds { get; set; }

		public void Clear()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			boneWeights = new BoneWeight[0];
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			var b = new Bounds(vertices[0], Vector3.zero);
			foreach (var v in vertices) b.Encapsulate(v);
			bounds = b;
		}

		// Appends the meshes' vertices (moved by each transform if useMatrices) and triangles; the stand-in keeps a single submesh either way.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			var verts = new List<Vector3>();
			var norms = new List<Vector3>();
			var uvs = new List<Vector2>();
			var tris = new List<int>();
			foreach (var ci in combine)
			{
				if (ci.mesh == null) continue;
				int offset = verts.Count;
				var m = ci.transform;
				foreach (var v in ci.mesh.vertices) verts.Add(useMatrices ? m.MultiplyPoint3x4(v) : v);
				var n = ci.mesh.normals;
				for (int i = 0; i < ci.mesh.vertices.Length; i++)
					norms.Add(i < n.Length ? (useMatrices ? m.MultiplyVector(n[i]).normalized : n[i]) : Vector3.zero);
				var u = ci.mesh.uv;
				for (int i = 0; i < ci.mesh.vertices.Length; i++) uvs.Add(i < u.Length ? u[i] : Vector2.zero);
				foreach (var t in ci.mesh.triangles) tris.Add(t + offset);
			}
			Clear();
			vertices = verts.ToArray();
			normals = norms.ToArray();
			uv = uvs.ToArray();
			triangles = tris.ToArray();
			RecalculateBounds();
		}
	}
}
