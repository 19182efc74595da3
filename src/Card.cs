using UnityEngine;

/// <summary>
/// A card object on the table. Its face sprite (a UISprite on the object or a child) shows
/// Symbol + "-" + Text when the face is up and "Back" otherwise. The other table game only sets
/// code.
/// </summary>
public class Card : MonoBehaviour {

	public delegate void FlyCallback();

	public CardDef Definition;
	public string code;

	/// <summary>
	/// True from SetFlyTarget until the card has arrived.
	/// </summary>
	public bool flying;

	Vector3 flyFrom, flyTo;
	float flyTime, flyDelay, flyClock;
	FlyCallback flyDone;

	public void ShowFace(bool faceUp) {
		UISprite sprite = GetComponentInChildren<UISprite>();
		if (sprite == null)
			return;
		if (faceUp && Definition.Atlas != null)
			sprite.atlas = Definition.Atlas;
		sprite.spriteName = faceUp ? Definition.Symbol + "-" + Definition.Text : "Back";
	}

	/// <summary>
	/// Moves the card from one world position to another in time seconds, after waiting delay
	/// seconds, then calls done. A new target replaces the flight under way and its callback.
	/// </summary>
	public void SetFlyTarget(Vector3 from, Vector3 to, float time, float delay, FlyCallback done) {
		flyFrom = from;
		flyTo = to;
		flyTime = time;
		flyDelay = delay;
		flyDone = done;
		flyClock = 0;
		flying = true;
		transform.position = from;
	}

	void Update() {
		if (!flying)
			return;
		flyClock += Time.deltaTime;
		float progress = (flyTime > 0) ? (flyClock - flyDelay) / flyTime : 1;
		transform.position = Vector3.Lerp(flyFrom, flyTo, progress);
		if (progress >= 1) {
			flying = false;
			FlyCallback done = flyDone;
			flyDone = null;
			if (done != null)
				done();
		}
	}
}
