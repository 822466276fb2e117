/*
 * Shows a game object in the UI by aiming a camera at it and putting that camera's target texture
 * on the sibling RawImage. Setting GameEntity uses the prefab instance of its mesh render module
 * as the GameObject. Setting GameObject refreshes the texture and camera only when the value
 * changes, while UpdateCamAndTexture forces both refreshes.
 */
using GalsaNia.Core.Game.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Scripts.UI
{
	[RequireComponent(typeof(RawImage))]
	public class UIGameEntityView : MonoBehaviour
	{
		public Camera Camera;
		public Vector3 OffsetLookAt = new Vector3(0, 0f, 0);
		public Vector3 OffsetCamera = new Vector3(0f, 0.6f, -1.8f);
		private GameObject _gameObject;
		private GameEntity _gameEntity;

		public GameObject GameObject
		{
			set
			{
				if (_gameObject != value)
				{
					_gameObject = value;
					UpdateTexture();
					UpdateCamera();
				}
			}
			
			get { return _gameObject; }
		}

		public void UpdateCamAndTexture()
		{
			UpdateTexture();
			UpdateCamera();
		}

		private void UpdateTexture()
		{
			if (Camera != null)
			{
				GetComponent<RawImage>().texture = Camera.targetTexture;	
			}
		}

		public GameEntity GameEntity
		{
			set
			{
				if (_gameEntity != value)
				{
					_gameEntity = value;
					// Entities with any other renderer leave the current GameObject unchanged.
					if (_gameEntity.Renderer is MeshRenderModule)
					{
						GameObject = ((MeshRenderModule)_gameEntity.Renderer).PrefabInstance;
					}
				}
			}
		}

		public void UpdateCamera()
		{
			if (_gameObject != null && Camera != null)
			{
				// Activates the target so the camera has something to render.
				_gameObject.SetActive(true);
				var box = _gameObject.GetComponent<BoxCollider>();
				// With a box collider 2 units tall and up along world Y, the look-at point is 1.4
				// above the object, and the camera sits at +(0, 2.0, -1.8) from it.
				var lookAt = _gameObject.transform.position + (box != null ? _gameObject.transform.up * box.bounds.size.y * 0.7f + OffsetLookAt : OffsetLookAt);
				var camPos = lookAt + OffsetCamera;
				// The camera is moved and re-aimed only when its position differs.
				if (Camera.transform.position != camPos)
				{
					Camera.transform.position = camPos;
					Camera.transform.LookAt(lookAt);		
				}
			}
		}
	}
}
