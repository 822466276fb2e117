/*
 * UI pin marker that toggles itself off and on shortly after creation, plays its configured sound
 * and forwards to the Clicked callback on OnClick, and, when its config lets employees override
 * it, passes a pointer click through to employee entities under the pointer via the input manager.
 * Pins order by the squared xz distance of their providers' rendered prefabs from the main camera,
 * farther first, with a per-instance offset breaking ties.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees;
using Alvario.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GalsaNia.Core.Game.Input;

namespace GalsaNia.Quatatia.Modules.Pins
{
    public class Pin : MonoBehaviour, IPointerClickHandler, IComparable<Pin>
    {
        public Image BaseImage;
        public Image IconImage;
        public float LifeTime;
        public bool RemoveOnClick;

        public Func<Pin, bool> Clicked;

        private float _offset;
        private static int _instances;
        private readonly List<RaycastResult> _raycastResults = new List<RaycastResult>();

        public string PinType { get; set; }
        public PinConfig Config { get; set; }

        public void Awake()
        {
            _instances++;
            // Each new pin gets a larger offset, e.g. the third one created gets 0.03; it serves
            // only as the tie-breaker in CompareTo, so earlier pins sort first at equal distance.
            _offset = _instances * 0.01f;

            // The object is hidden at 0.01 seconds and shown again at 0.02 seconds after Awake.
            Invoke("Hide", 0.01f);
            Invoke("Show", 0.02f);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void OnClick()
        {
            // Config must be assigned before OnClick runs; the Clicked callback's return value is
            // ignored.
            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound(Config.ClickSound, null);

            if (Clicked != null)
                Clicked(this);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Config.EmployeesOverridePin)
            {
                // The list is reused across clicks, so it is cleared before each raycast.
                _raycastResults.Clear();
                GameEntityComponent gameEntityComponent = eventData.pointerEnter.GetComponentInParent<GameEntityComponent>();
                EventSystem.current.RaycastAll(eventData, _raycastResults);
                foreach (RaycastResult raycastResult in _raycastResults)
                {
                    GameEntityComponent secondLayerEntity = raycastResult.gameObject.GetComponentInParent<GameEntityComponent>();
                    if (secondLayerEntity == null) continue;
                    // Every employee hit is injected as selected, in raycast order, so overlapping
                    // employees each trigger a selection.
                    if (secondLayerEntity.GameEntity.HasModule(typeof(EmployeeDataProvider)))
                    {
                        gameEntityComponent = secondLayerEntity;
                        ServiceLocator.Instance.GetService<IInputManager>().InjectEntitySelected(gameEntityComponent.GameEntity);
                    }
                }
            }
        }

        public int CompareTo (Pin other)
        {
            // Any pin lacking a config or a rendered prefab, on either side, returns 1 and so
            // compares as greater.
            if (other == null || other.Config == null)
            {
                return 1;
            }

            if (Config == null)
            {
                return 1;
            }

            MeshRenderModule meshRenderModule = Config.PinProvider.Entity.Renderer as MeshRenderModule;

            if (meshRenderModule == null || meshRenderModule.PrefabInstance == null)
            {
                return 1;
            }

            Vector3 pointToCamera = meshRenderModule.PrefabInstance.transform.position.xz() - CameraComponent.MainCamera.transform.position.xz();
            // Squared magnitude orders the same as true distance without a square root.
            float distanceToCamera = Vector3.SqrMagnitude(pointToCamera);

            meshRenderModule = other.Config.PinProvider.Entity.Renderer as MeshRenderModule;

            if (meshRenderModule == null || meshRenderModule.PrefabInstance == null)
            {
                return 1;
            }

            pointToCamera = meshRenderModule.PrefabInstance.transform.position.xz() - CameraComponent.MainCamera.transform.position.xz();

            // Comparing the other pin's distance against this one's puts farther pins first, e.g.
            // this at 25 and other at 9 gives -1, so this sorts before.
            int result = Vector3.SqrMagnitude (pointToCamera).CompareTo(distanceToCamera);
            return result != 0 ? result : _offset.CompareTo(other._offset);
        }
    }
}
