/*
 * Shows a countdown label driven by a child TweenPosition whose duration equals the countdown
 * length. Each frame it computes the remaining whole seconds from the tween's progress and plays a
 * tick sound for each new value of 10 or less. Begin fades the label in and restarts the tween,
 * and the tween's finish callback hides the label.
 */
using UnityEngine;

public class TurnTimer : MonoBehaviour
{
	public float fadeDuration = 0.15f;
	public float seconds = 30;
	
	TweenPosition positionTweener;
	UILabel lbl;

	private float currentSeconds;
	private int previousNum;
	
	// Use this for initialization
	void Awake () {
		lbl = GetComponent<UILabel>();
		lbl.alpha = 0;
		currentSeconds = seconds;
		
		positionTweener = transform.GetChild(0).GetComponent<TweenPosition>();
		positionTweener.duration = seconds;
		positionTweener.ResetToBeginning();
		positionTweener.AddOnFinished(TimerFinished);
	}

	private void Update()
	{
		// For example, 30 seconds at tweenFactor 0.5 gives CeilToInt(15) = 15, and at 0.51 gives
		// CeilToInt(14.7) = 15.
		int currNum = Mathf.CeilToInt((1 - positionTweener.tweenFactor) * currentSeconds);
		lbl.text = currNum + "";
		if(currNum != previousNum && currNum <= 10) {
			SoundManager.PlaySFX("TimerTick");
			previousNum = currNum;
		}
	}
	
	public void Begin(int? customTime = null) {
		currentSeconds = customTime.HasValue ? customTime.Value : seconds;

		lbl.text = currentSeconds + "";

		TweenAlpha.Begin(gameObject, fadeDuration, 1);

		positionTweener.duration = currentSeconds;
		positionTweener.ResetToBeginning();
		positionTweener.PlayForward();
	}
	
	public void Stop() {
		positionTweener.enabled = false;
		TweenAlpha.Begin(gameObject, fadeDuration, 0);
	}
	
	void TimerFinished()
	{
		lbl.alpha = 0;
    }
}
