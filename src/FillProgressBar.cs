/*
 * Animates an Image fill toward the clicks/maxClicks share and drains it again if no new call
 * arrives in time. IncreaseFillAmount starts a fill phase and halves the countdown. Update fills
 * during that phase, otherwise counts TimeBeforeLose down, and drains once it reaches zero while
 * clicks is below maxClicks.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Core.Service;

public class FillProgressBar : MonoBehaviour
{

	public float AnimationDuration
	{
		get;
		set;
	}

	public float clicks
	{
		get;
		set;
	}

	public float maxClicks
	{
		get;
		set;
	}

	public float TimeBeforeLose
	{
		get;
		set;
	}

	public string InfoText
	{
		get {
			return Text.text;
		}
		set {
			Text.text = value;
		}
	}

	private float _time;

	private float _timeBeforeLose;

	public Image FillBar;

	public Text Text;
	
	private float _totalAnimationDuration;

	private bool fillNow
	{
		get;
		set;
	}

	private void Update()
	{
		if (fillNow)
		{
			// Clamped so the time/duration ratio below stays at most 1.
			_time = Mathf.Min (_time + Time.deltaTime, _totalAnimationDuration);

			if (FillBar.fillAmount < clicks / maxClicks)
			{
				var value = Mathf.Min (_time / _totalAnimationDuration, 1f) * (clicks / maxClicks);
				FillBar.fillAmount = value;
			} else{
				fillNow = false;
			}

			if (FillBar.fillAmount >= 1f) {
				fillNow = false;
			}
		} 
		else 
		{
			TimeBeforeLose -= Time.deltaTime;
		}
		if ( TimeBeforeLose <= 0 && clicks < maxClicks && _timeBeforeLose > 0) {
			// Drains the current share in about _timeBeforeLose seconds. _timeBeforeLose is 0
			// until IncreaseFillAmount is called, so draining waits for that call.
			FillBar.fillAmount -= (clicks / maxClicks) * (Time.deltaTime / _timeBeforeLose);		
		}


	}

	public void IncreaseFillAmount()
	{
		// Fill time grows with clicks: AnimationDuration 0.5 and clicks 3 give 1.5 seconds to
		// reach the 3/maxClicks share.
		_totalAnimationDuration = AnimationDuration * clicks;
		fillNow = true;
		// Each call halves the grace time, e.g. 4, then 2, then 1 seconds.
		_timeBeforeLose = TimeBeforeLose * 0.5f;
		TimeBeforeLose *= 0.5f;
	}
}
