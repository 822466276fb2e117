// Part of the Unity engine stand-in: Camera, which renders nothing but projects points between world, viewport and screen.
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		private float? _aspect;

		public float fieldOfView { get; set; } = 60f;
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; }
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public RenderTexture targetTexture { get; set; }

		/// <summary>
		/// The stub has no viewport rect, so the size is always the whole target or screen, unlike
		/// Unity, which scales it by the camera's rect.
		/// </summary>
		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public float aspect
		{
			get { return _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { _aspect = value; }
		}

		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (var c in FindObjectsOfType<Camera>())
				{
					if (!c.isActiveAndEnabled) continue;
					if (c.gameObject.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				// When no active camera has the MainCamera tag, this stub returns the first active
				// camera it found, unlike Unity, which returns null.
				return first;
			}
		}

		public static Camera[] allCameras { get { return Array.FindAll(FindObjectsOfType<Camera>(), c => c.isActiveAndEnabled); } }

		private Vector3 Position { get { return transform != null ? transform.position : Vector3.zero; } }
		private Quaternion Rotation { get { return transform != null ? transform.rotation : Quaternion.identity; } }

		// Half extents of the view at distance 1 (perspective) or in world units (orthographic).
		private Vector2 HalfExtents
		{
			get
			{
				float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				return new Vector2(h * aspect, h);
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(Rotation) * (position - Position);
			Vector2 half = HalfExtents;
			float scale = orthographic || local.z == 0f ? 1f : local.z;
			return new Vector3(local.x / (scale * half.x) * 0.5f + 0.5f, local.y / (scale * half.y) * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtents;
			float scale = orthographic ? 1f : position.z;
			var local = new Vector3((position.x * 2f - 1f) * half.x * scale, (position.y * 2f - 1f) * half.y * scale, position.z);
			return Position + Rotation * local;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(pixelWidth > 0 ? position.x / pixelWidth : 0f, pixelHeight > 0 ? position.y / pixelHeight : 0f, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position) { return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z); }
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector2 half = HalfExtents;
			float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
			if (orthographic)
				return new Ray(Position + Rotation * new Vector3(nx * half.x, ny * half.y, nearClipPlane), Rotation * Vector3.forward);
			Vector3 dir = Rotation * new Vector3(nx * half.x, ny * half.y, 1f);
			return new Ray(Position + dir * nearClipPlane, dir);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

	}
}
