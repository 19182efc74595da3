/*
 * Shows a panel by fading it in and replaying a position tween from its start. When that tween
 * finishes while still selecting, the panel fades out and the stored callback runs. Calling Hide
 * first clears the flag, so the finished tween then does nothing.
 */
using UnityEngine;

public class ChoosingOpponent : MonoBehaviour {

	public TweenPosition positionTweener;
	
	private UIPanel panel;
	private bool selecting;

	private EventDelegate callback;
	
	void Awake()
	{
		panel = GetComponent<UIPanel>();

		positionTweener.onFinished.Add (new EventDelegate(TweenFinished));
	}

	void TweenFinished()
	{
		if(!selecting) {
			return;
		}
		
		Hide();

		// trigger after animation is finished
		if(this.callback != null) {
			this.callback.Execute();
		}
	}
	
	public void Show(EventDelegate callback) {
		selecting = true;
		TweenAlpha.Begin(gameObject, 0.15f, 1);
		
		this.callback = callback;
		if(callback != null) {
			// Marked one-shot, so the delegate is meant to run once per Show.
			this.callback.oneShot = true;	
		}
		
		positionTweener.ResetToBeginning();
		positionTweener.PlayForward();
	}
	
	public void Hide() {
		selecting = false;
		TweenAlpha.Begin(gameObject, 0.15f, 0);
	}

}
