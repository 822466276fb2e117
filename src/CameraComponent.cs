/*
 * Reads mouse-wheel and two-finger pinch input each frame and turns both into one zoom delta for a
 * single camera. The delta changes orthographic size or field of view, depending on the
 * projection. Zoom input is skipped while any object in ZoomBlockingObjects is active in the
 * hierarchy. Awake publishes the camera through the static field and narrows the field-of-view
 * limits for aspect ratios away from 4:3 before any zoom is applied.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using GalsaNia.Core;
using GalsaNia.Core.Game.Entities;

public class CameraComponent : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so with several instances it holds the camera of the last one to wake.
	/// </summary>
	public static Camera MainCamera;
		
	public const float MinOrthographicSize = 8f;
	public const float MaxOrthographicSize = 20f;
	public Camera mainCamera;
    public float orthoZoomSpeed;
    public float perspectiveZoomSpeed;

    public bool ignoreZoomResctriction;

    public List<GameObject> ZoomBlockingObjects;

    /// <summary>
    /// The wheel axis is multiplied by -100, so scrolling up (axis 0.1) gives a delta of -10, which
    /// shrinks size or field of view and zooms in.
    /// </summary>
    private const float MouseWheelModificator = -100f;
    private const float MouseZoomModificator = 0.08f;
    private const float MouseZoomDamping = 3.2f;
    private Vector3 _mousePrevPosition;

    private float _currentZoomSpeed;


    public float MinFieldOfView = 25f;
    public float MaxFieldOfView = 50f;

	void Awake(){
		MainCamera = mainCamera;
        // An orthographic camera starts fully zoomed in, at the smallest allowed size.
        if(mainCamera.orthographic)
            mainCamera.orthographicSize = MinOrthographicSize;

        // Both limits are scaled by 1.3333334 / aspect when the aspect is more than 0.05 away from
        // it; for 16:9 (1.7778) the factor is 0.75, giving limits 18.75 and 37.5.
        if (Mathf.Abs(mainCamera.aspect - 1.3333334f) > 0.05)
        {
            float pk = 1.3333334f / mainCamera.aspect;
            MinFieldOfView *= pk;
            MaxFieldOfView *= pk;
        }
    }

	// Update is called once per frame
    void Update()
    {
        UpdateCamera();
    }

    void UpdateCamera()
    {
        if (Input.GetMouseButtonDown(1))
        {
            _mousePrevPosition = Input.mousePosition;
        }

        // This runs every frame even when the wheel is still; a zero axis gives a zero delta.
        if (ZoomBlockingObjects.Count == 0 || !ZoomBlockingObjects.Any(g => g.activeInHierarchy))
        {
            // Zoom mouse
            ZoomCamera(Input.GetAxis("Mouse ScrollWheel") * MouseWheelModificator);
        }
            

        if (Input.touchCount > 0)
        {
            Touch touchZero = Input.GetTouch(0);

            // Pinch zoom needs exactly two touches, so three or more fingers produce no zoom.
            if (Input.touchCount == 2)
            {
                if (ZoomBlockingObjects.Count == 0 || !ZoomBlockingObjects.Any(g => g.activeInHierarchy))
                {
                    // Second finger touch
                    Touch touchOne = Input.GetTouch(1);

                    // Find the position in the previous frame of each touch.
                    Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                    Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                    // Find the magnitude of the vector (the distance) between the touches in each frame.
                    float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                    float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                    // Find the difference in the distances between each frame.
                    float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                    // Zoom
                    ZoomCamera(deltaMagnitudeDiff);
                }
            }
        }
    }

    /// <summary>
    /// A positive delta zooms out and a negative one zooms in, scaled by the speed for the current
    /// projection.
    /// </summary>
    void ZoomCamera(float deltaMagnitudeDiff)
    {
        if (mainCamera.orthographic)
        {
            mainCamera.orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;

            // Only the orthographic clamp can be switched off; the field of view is always
            // clamped.
            if(!ignoreZoomResctriction)
            mainCamera.orthographicSize = Mathf.Clamp(mainCamera.orthographicSize, MinOrthographicSize, MaxOrthographicSize);
        }
        else
        {
            float fov = mainCamera.fieldOfView;
            fov += deltaMagnitudeDiff * perspectiveZoomSpeed;
            mainCamera.fieldOfView = Mathf.Clamp(fov, this.MinFieldOfView, this.MaxFieldOfView);
            // Keeps the field of view inside Unity's valid range even if the public limits were
            // set beyond it.
            mainCamera.fieldOfView = Mathf.Clamp(mainCamera.fieldOfView, 0.1f, 179.9f);
        }            
    }

    /// <summary>
    /// Equals 1 at the widest field of view and grows as it narrows; with a maximum of 50 and fov
    /// 25 it is 2.
    /// </summary>
    public float Zoom { get { return this.MaxFieldOfView / mainCamera.fieldOfView; } }
    /// <summary>
    /// Divides by the maximum, not by the range, so with limits 25 and 50 it runs from 0 to 0.5.
    /// </summary>
    public float ZoomNomalized { get { return (mainCamera.fieldOfView - this.MinFieldOfView) / this.MaxFieldOfView; } }


}
