using UnityEngine;

/// <summary>
/// Tweens the local position along a circle round the parent's origin: the angle turns the short
/// way from that of from to that of to while the distance from the centre goes from one to the
/// other.
/// </summary>
public class TweenCirclePosition : UITweener {

	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished) {
		float fromAngle = (float)System.Math.Atan2(from.y, from.x);
		float turn = (float)System.Math.Atan2(to.y, to.x) - fromAngle;
		if (turn > Mathf.PI)
			turn -= 2 * Mathf.PI;
		else if (turn < -Mathf.PI)
			turn += 2 * Mathf.PI;
		float angle = fromAngle + turn * factor;
		float radius = Mathf.Lerp(Radius(from), Radius(to), factor);
		transform.localPosition = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, Mathf.Lerp(from.z, to.z, factor));
	}

	static float Radius(Vector3 v) {
		return (float)System.Math.Sqrt(v.x * v.x + v.y * v.y);
	}

	/// <summary>
	/// Starts a tween of the object from where it is to pos (a local position).
	/// </summary>
	public static TweenCirclePosition Begin(GameObject go, float duration, Vector3 pos) {
		TweenCirclePosition comp = UITweener.Begin<TweenCirclePosition>(go, duration);
		comp.from = go.transform.localPosition;
		comp.to = pos;
		if (duration <= 0) {
			comp.Sample(1, true);
			comp.enabled = false;
		}
		return comp;
	}
}
