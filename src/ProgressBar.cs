/*
 * Unity progress bar that draws a value between MinAmount and MaxAmount by scaling or filling a
 * foreground image, then tints it and writes a label. Assigning a new CurrentAmount or MaxAmount
 * redraws the bar, either at once or through an iTween value animation that calls OnUpdateTween on
 * each update. MinAmount changes take effect only on the next redraw.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
	#region Variables

	public ProgressBarFillType FillType;
	public Text FillText;
	public Image Foreground;
	public bool Animate;

	public ProgressBarAnimation AnimationParams;

	public bool ShowAsPercentage;

	/// <summary>
	/// The value actually drawn; it differs from the target while a tween runs and is where the
	/// next tween starts.
	/// </summary>
	private float _internalCurrentAmount;
	private float _minAmount;
	private float _maxAmount;
	private RectTransform _barTrans;

	#endregion
	#region Properties

    public bool BoolInterpolateColor = true;
    public bool Horizontal = true;

	public float MinAmount
	{
		get { return _minAmount; }
		set { _minAmount = value; }
	}

	public float MaxAmount
	{
		get { return _maxAmount; }
		set
		{
			if (_maxAmount != value)
			{
				this._maxAmount = value;
				this.UpdateBar();
			}
		}
	}

	/// <summary>
	/// Starts at -1 so that a first assignment of 0 still counts as a change and draws the bar.
	/// </summary>
	private float _currentAmount = -1;
	public float CurrentAmount
	{
		get { return _currentAmount; }
		set
		{
			if (_currentAmount != value)
			{
                _currentAmount = value;
				this.UpdateBar();
			}
		}
	}

	public string ProgressLabel
	{
		get;
		set;
	}

    private Color _color = Color.white;

    public Color Color { get { return _color; } set { _color = value;} }
	#endregion

	#region Unity Callbacks

	void Awake()
	{
		// The RectTransform is cached for Scale fill, so Foreground must be assigned before Awake.
		this._barTrans = this.Foreground.gameObject.GetComponent<RectTransform>();
	}

	void OnEnable()
	{
		// Stops any tween left over from before the object was disabled, then redraws if a maximum
		// is set.
		iTween.Stop(this.gameObject);

		if (this.MaxAmount > 0)
		{
			this.UpdateBar();
		}
	}

	#endregion
	#region Public methods

	public void UpdateBar()
	{
		if (this.Animate)
		{
			this.Tween();
		}
		else
		{
			this._internalCurrentAmount = this.CurrentAmount;
			this.UpdateProgress();
		}
	}

	#endregion
	#region Private methods

	private void Tween()
	{
		// iTween calls OnUpdateTween by name with each interpolated value, so renaming that method
		// stops the animation from drawing.
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", this._internalCurrentAmount,
			"to", CurrentAmount,
			"onupdate", "OnUpdateTween",
			"time", this.AnimationParams.Duration,
			"easetype", this.AnimationParams.Easing
		));
	}

	#endregion
	#region Event-Handling

	void OnUpdateTween(float currentValue)
	{
		this._internalCurrentAmount = currentValue;
		this.UpdateProgress();
	}

	private void UpdateProgress()
	{
		// Writes the field rather than the setter, so no new UpdateBar starts. While tweening,
		// CurrentAmount therefore reads the animated value clamped to 0..MaxAmount.
		this._currentAmount = Mathf.Clamp(this._internalCurrentAmount, 0, this.MaxAmount);

        float progress;
        // Example: min 0, max 200 and drawn value 50 give progress 0.25, the label "25%" or
        // "50/200", and a color a quarter of the way from red to green. A maximum of 0 gives
        // progress 0.
        progress = this.MaxAmount != 0 ? ((this._internalCurrentAmount - this.MinAmount) / (this.MaxAmount - this.MinAmount)) : 0;

		if (this.FillType == ProgressBarFillType.Scale)
		{
            if (Horizontal)
                this._barTrans.localScale = new Vector3(progress, 1, 1);
            else
                this._barTrans.localScale = new Vector3(1, progress, 1);
		}
		else
		{
			this.Foreground.fillAmount = progress;
		}

        if (this.BoolInterpolateColor)
            this.Foreground.color = Color.Lerp(Color.red, Color.green, progress);
        else
            this.Foreground.color = Color;

		if(ShowAsPercentage)
		{
			this.ProgressLabel = string.Format("{0}%", Mathf.RoundToInt(100 * progress));
		}
		else
		{
			this.ProgressLabel = string.Format("{0}/{1}", Mathf.FloorToInt(this._internalCurrentAmount), Mathf.FloorToInt(this.MaxAmount));
		}

		if (this.FillText != null)
		{
			this.FillText.text = this.ProgressLabel;
		}
    }

	#endregion

	/// <summary>
	/// Serializable so duration and easing can be set in the inspector; Duration is passed to
	/// iTween as its time.
	/// </summary>
	[System.Serializable]
	public class ProgressBarAnimation
	{
		public float Duration = 1;
		public iTween.EaseType Easing = iTween.EaseType.linear;
	}
}
