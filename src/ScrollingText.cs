/*
 * Each frame, in the editor too, shrinks and fades a label by its vertical distance from its
 * grandparent; with the defaults, distance 1 gives scale 0.5 and alpha 0.95.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScrollingText : MonoBehaviour {

	UILabel lbl;

	public float shrinkFactor = 0.5f;
	public float fadeFactor = 0.05f;
	
	void Awake(){
		lbl = GetComponent<UILabel>();
	}

	void Update(){
		float distance = Mathf.Abs(transform.position.y - transform.parent.parent.position.y);
		lbl.transform.localScale = Vector3.one * (1 - distance * shrinkFactor);

		Color c = Color.white;
		c.a = Mathf.Max(0, 1 - fadeFactor * distance);
		lbl.color = c;
	}

}
