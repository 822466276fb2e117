/*
 * A floating label that follows a world position on screen, fades its text and icon, scrolls by up
 * to a set distance, and then destroys itself. Init copies colors, duration, scroll distance,
 * offset and the state provider from the message data, and subscribes to the state's Kill event.
 * Each frame, Update localizes the state's text again and derives fade and scroll from the time
 * since Awake. The overrides pass the state's world position and the zoom-scaled offset to the
 * base class.
 */
using System;
using UnityEngine;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Service;

[RequireComponent(typeof(UnityEngine.UI.Text))]
public class ScrollingTextBehavior : MoveToGameObject
{
    private const float NonFadingTime = 0.5f;
    /// <summary>
    /// With these constants, progress = 2t - 1 clamped at 0. The fade holds for the first half of
    /// the duration and then ramps to 1. For example, t = 0.75 gives progress 0.5 and a lerp weight
    /// of sin(pi/4) ≈ 0.71.
    /// </summary>
    private const float MNonFading = 1 / (1 - NonFadingTime);
    private const float CNonFading = -NonFadingTime / (1 - NonFadingTime);
    private Color _invisibleColor = new Color(0f, 0f, 0f, 0f);

    private UnityEngine.UI.Text _label;

    private Color _color;
    private Color _targetColor;
    private float _fadeTime;
    private float _scrollingDistance;
    private IScrollingMessageStateProvider _state;

    private float _startTime;
    private float _scrollOffset;
    private Vector2 _fixOffset;
    private static ILocalization _localization;

    public UnityEngine.UI.Image Icon;
    // Set to 0 by ScrollingTextManager while texts are hidden; the fade below is scaled by it.
    public float Alpha = 1f;
    
    public void Init(IScrollingMessageData data, RectTransform rootCanvasRect)
    {
        RootCanvasRect = rootCanvasRect;
         
        _color = data.StartColor;
        _targetColor = data.EndColor;
        _fadeTime = data.Time;
        _scrollingDistance = data.ScrollDistance;
        _state = data.State;
        _fixOffset = data.FixOffset;

        _state.Kill += OnKill;


        _label = gameObject.GetComponent<UnityEngine.UI.Text>();
        _label.color = _color;
        _label.text = GetText(_state.Text);
        

        if (data.Icon == null)
        {
            Icon.gameObject.SetActive(false);
        } else
        {
            Icon.sprite = data.Icon;
        }
    }

    private string GetText(string text)
    {
        // The localization service is cached statically on first use. If the service is missing or
        // the key is unknown, the raw text is returned.
        if (_localization == null)
        {
            _localization = ServiceLocator.Instance.GetService<ILocalization>();
        }

        if (_localization == null || !_localization.HasKey(text))
        {
            return text;
        }

        return _localization.GetString(text);
    }


    void OnKill(object sender, EventArgs e)
    {
        Destroy();
    }

    public new void Awake()
    {
        base.Awake();
        _doScale = false;
        _startTime = Time.time;
    }

    public void Update()
    {
        _label.text = GetText(_state.Text);
        // A fade time of zero or less skips fading, scrolling and self-destruction. Only the text
        // is refreshed.
        if (_fadeTime <= 0)
            return;

        var t = ((Time.time - _startTime)/_fadeTime);
        var progress = Math.Max(0, t*MNonFading + CNonFading);
        // Alpha multiplies the whole color, RGB included, so 0 hides the label and icon
        // completely.
        _label.color = Color.Lerp(_color, _targetColor, (float) Math.Sin(progress*Math.PI/2)) * Alpha;
        Icon.color = Color.Lerp(Color.white, _invisibleColor, (float)Math.Sin(progress * Math.PI / 2)) * Alpha;

        // The scroll eases out along a sine curve and reaches the full distance at t = 1.
        _scrollOffset = (float) (_scrollingDistance*Math.Sin(t*Math.PI/2));

        if (Time.time > _startTime + _fadeTime)
            Destroy();
    }

    void Destroy()
    {
        // Unparenting takes the label out of the manager's hierarchy at once, because Destroy only
        // completes at the end of the frame.
        transform.SetParent(null);
        Destroy(gameObject);
    }

    protected override Vector2 GetScreenSpaceOffset()
    {
        // Both the fixed offset and the scroll offset are scaled by the camera zoom.
        return new Vector2(_fixOffset.x * _camera.Zoom, (_fixOffset.y + _scrollOffset) * _camera.Zoom);
    }

    protected override Vector3 GetWorldPosition()
    {
        return _state.WorldPosition;
    }

    protected override float Scale
    {
		get { return _camera.Zoom; }
    }
}
