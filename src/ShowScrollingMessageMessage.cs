/*
 * Message bus payload describing a floating text that scrolls and fades: it holds the state
 * provider, start and end colors, scroll distance, duration, screen offset and optional icon, all
 * fixed at construction.
 */
using UnityEngine;

public class ShowScrollingMessageMessage : GalsaNia.Core.Messages.IMessage, IScrollingMessageData
{
    static private readonly Vector2 StandardFixOffset = new Vector2(0,-60); 
	private const float StandardScrollDistance = 160f;
	private const float StandardFadingTime = 3f;
	readonly private Color _startColor;
	readonly private Color _endColor;
	readonly private float _time;
	readonly private float _scrollDistance;
	readonly private IScrollingMessageStateProvider _state;
	readonly private object _sender;
    readonly private Vector2 _fixOffset;
   
	public ShowScrollingMessageMessage (object sender, IScrollingMessageStateProvider state, Color startColor, Color endColor,  float scrollDistance, float time, Vector2 fixOffset, Sprite icon = null)
	{
		_state = state;	
		_time = time;
	    // A zero offset means "use the standard" (0, -60), so an exact zero offset cannot be
	    // requested.
	    if (fixOffset != default(Vector2))
	        _fixOffset = fixOffset;
	    else
	        _fixOffset = StandardFixOffset;
      
		_sender = sender;
		_startColor = startColor;
		_endColor = endColor;
		_scrollDistance = scrollDistance;
		Icon = icon;
	}
	/// <summary>
	/// Shorthand for text at a cell: it fades from the color to the same color at alpha 0 over a
	/// scroll distance of 160 and 3 seconds, and the default zero offset again falls back to the
	/// standard one.
	/// </summary>
	public ShowScrollingMessageMessage (object sender, string text, Color color, GalsaNia.Core.Game.Cell cell, Vector2 fixedOffset=new Vector2(), Sprite icon = null)
		:this (sender, new ScrollingMessageStateProvider (text, cell), 
			 color, new Color (color.r, color.g, color.b, 0), 
			StandardScrollDistance, StandardFadingTime, fixedOffset, icon)
	{
	}

	public Sprite Icon { get; private set; }

	public Color StartColor
	{
		get { return _startColor; }
	}

	public Color EndColor {
		get { return _endColor; }
	}

	public float Time {
		get { return _time; }
	}

	public float ScrollDistance {
		get { return _scrollDistance; }
	}

	public IScrollingMessageStateProvider State {
		get { return _state; }
	}

	public object Sender {
		get { return _sender; }
	}

    public Vector2 FixOffset {
        get { return _fixOffset; }
    }
}
