/*
 * Counts a label down to a target time. The label is shown only between StartCountdown and Stop.
 */
using UnityEngine;

public class CountdownTimer : MonoBehaviour {

	public UILabel lbl;
	private System.DateTime countToTime;

	void Awake () {
		lbl.enabled=false;
		countToTime=System.DateTime.Now;
	}
	
	void Update () {
		if (lbl.enabled) {

			System.TimeSpan t = countToTime-System.DateTime.Now;
			// Days are folded into hours, so 1 day and 2 hours shows 26. Each part is clamped at
			// 0, so a target already passed shows 00:00:00.
			lbl.text = string.Format ("{0:00}:{1:00}:{2:00}",Mathf.Max(0, t.Hours+t.Days*24), Mathf.Max(0, t.Minutes), Mathf.Max(0, t.Seconds));
		}
	}
	public void StartCountdown(System.DateTime time){

		countToTime=time;
		lbl.enabled=true;
	}

	public void Stop(){
		lbl.enabled=false;
	}
}
