/*
 * Keeps a UI RectTransform placed over a world position. Every LateUpdate projects that position
 * through the main camera's viewport into root-canvas units, adds a zoom-scaled offset, and writes
 * the result as anchoredPosition; it can also apply Scale and push the element back inside the
 * screen. Subclasses can override GetWorldPosition, GetScreenSpaceOffset, Scale and KeepInBounds.
 * OnAwake must run before the first LateUpdate so the RectTransform and the shared CameraComponent
 * are cached. Focus publishes the current world position on the message bus.
 */
using System;
using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;


public class MoveToGameObject : MonoBehaviour
{
    public RectTransform RootCanvasRect;
    public Vector3 WorldPosition
    {
        get { return worldPosition; }
        set { worldPosition = value;}
    }
    /// <summary>
    /// Offsets in canvas units at zoom 1; GetScreenSpaceOffset multiplies them by the camera's
    /// Zoom.
    /// </summary>
    public int ManualOffsetX;
    public int ManualOffsetY;
    public bool DoKeepInBounds;
    public float BoundsXBorder;
    public float BoundsYBorder;
    private Vector3 worldPosition = Vector3.zero;
    /// <summary>
    /// Reset to true in every LateUpdate, so setting it to false from outside has no lasting
    /// effect.
    /// </summary>
    public bool mVisible = true;
    protected bool _moveWithEntity = true;

    private Vector2 _mPos;
    private RectTransform _mTrans;
    protected bool _doScale;
    /// <summary>
    /// Static, so the CameraComponent found by the first instance is shared by all instances and
    /// subclasses.
    /// </summary>
    protected static CameraComponent _camera;

    public void Awake()
    {
        OnAwake();
    }

    /// <summary>
    /// An override should call this base method, because LateUpdate and GetScreenSpaceOffset use
    /// _mTrans and _camera.
    /// </summary>
    protected virtual void OnAwake()
    {
        _mTrans = transform as RectTransform;
        if (_camera == null)
        {
            _camera = UnityEngine.Object.FindObjectOfType<CameraComponent>();
        }
    }

    protected virtual Vector3 GetWorldPosition()
    {
        return worldPosition;
    }

    protected virtual Vector2 GetScreenSpaceOffset()
    {
        // Example: ManualOffsetX 10 at Zoom 1.5 shifts the element 15 units right.
        return new Vector2(ManualOffsetX * _camera.Zoom, ManualOffsetY * _camera.Zoom);
    }

    public void Focus()
    {
        ServiceLocator.Instance.GetService<IMessageBus>()
            .Publish(new FocusTransformMessage(GetWorldPosition(), this));
    }

    private Vector2 WorldToViewPortPoint(Vector3 worldPos)
    {
        // Viewport coordinates run from 0 to 1 starting at the bottom-left. Multiplying by the
        // canvas rect size gives canvas units, so (0.5, 0.25) on a 1920×1080 canvas becomes (960,
        // 270). This matches anchoredPosition when the element is anchored at the bottom-left.
        Vector2 viewportPoint = Camera.main.WorldToViewportPoint(worldPos);
        viewportPoint.x *= RootCanvasRect.rect.width;
        viewportPoint.y *= RootCanvasRect.rect.height;
        viewportPoint = viewportPoint + GetScreenSpaceOffset();
        return viewportPoint;
    }

    public virtual void LateUpdate()
    {
        _mPos = WorldToViewPortPoint(GetWorldPosition());

        bool visible = true;
        if (mVisible != visible)
            mVisible = visible;

        if (mVisible)
        {
            // Writes only when the position changed, avoiding redundant transform updates.
            if (_mTrans.anchoredPosition != _mPos)
            {
                _mTrans.anchoredPosition = _mPos;
            }

            if (this._doScale)
            {
                Vector3 localScale = new Vector3(Scale, Scale, Scale);
                if (localScale != transform.localScale)
                {
                    transform.localScale = localScale;
                }
            }
        }

        // Runs after the anchored position is set, so the correction starts from this frame's
        // placement.
        if (DoKeepInBounds)
            KeepInBounds();
    }

    protected virtual void KeepInBounds()
    {

        // With the base Scale of 1, this is just the zoom-scaled manual offset.
        Vector2 offset = GetScreenSpaceOffset() * Scale;
        // Screen.width / 2 is integer division before the float conversion, so an odd width rounds
        // down; for example, 1081 gives 540.
        float xHalfScreen = Screen.width / 2;
        float yHalfScreen = Screen.height / 2;

        // Starts from the current local position with z cleared; each edge check below adjusts
        // only its own axis.
        Vector3 newPos = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
        Vector3[] corners = new Vector3[4];
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right in that order, so
        // [0] and [3] give the left and right x, and [0] and [1] the bottom and top y.
        _mTrans.GetWorldCorners(corners);

        if ((transform.localPosition.x + corners[3].x) + Mathf.Abs(BoundsXBorder) > xHalfScreen)
        {
            newPos.x -= corners[0].x + Mathf.Abs(offset.x);
            newPos.x -= corners[3].x + Mathf.Abs(offset.x);
        }

        // The x checks are independent, so when both fire, both corrections are added to newPos.
        if ((transform.localPosition.x + corners[0].x) - Mathf.Abs(BoundsXBorder) < -xHalfScreen)
        {
            newPos.x += Mathf.Abs(offset.x) - corners[3].x;
            newPos.x += Mathf.Abs(corners[0].x) + Mathf.Abs(offset.x);
        }

        if ((transform.localPosition.y + corners[0].y) - Mathf.Abs(BoundsYBorder) < -yHalfScreen)
        {
            newPos.y += corners[0].y + Mathf.Abs(offset.y);
            newPos.y += corners[1].y + Mathf.Abs(offset.y);
        }

        if ((transform.localPosition.y + corners[1].y) + Mathf.Abs(BoundsYBorder) > yHalfScreen)
        {
            newPos.y -= Mathf.Abs(offset.y) + corners[0].y;
            newPos.y -= corners[1].y + Mathf.Abs(offset.y);
        }

        // Overrides the anchoredPosition written earlier in this LateUpdate; the next frame starts
        // again from the projected position.
        transform.localPosition = newPos;
    }

    /// <summary>
    /// The base returns 1. An override changes the localScale applied when _doScale is set, and the
    /// offset used in KeepInBounds.
    /// </summary>
    protected virtual float Scale
    {
        get { return 1.0f; }
    }
}
