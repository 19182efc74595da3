using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// this is so that the player timeout doesn't stop from receiving rematch and other notifications
// by performing both in network reachablity
[RequireComponent(typeof(UIWidget))]
public class TimedPopup : MonoBehaviour {

	private UIWidget widget;
	private List<Collider> colliders = new List<Collider>();
	public float timeout = 5;
	private bool opened = false;

	private bool isNetworkGame;
	private TweenAlpha tweenAlpha;
	
	// Use this for initialization
	void Awake () {
		widget = gameObject.GetComponent<UIWidget>();
		if(GetComponent<Collider>() != null) {
			colliders.Add(GetComponent<Collider>());
		}
		// Collider search includes this object as well, so its own collider can appear twice; that
		// only matters for matching, not counting.
		colliders.AddRange(GetComponentsInChildren<Collider>());

		tweenAlpha = GetComponent<TweenAlpha>();
	}

	void Start()
	{
		isNetworkGame = GlobalGameObject.game.networkGame;
	}
	
	// Update is called once per frame
	void Update () {
		// so it won't open popup in a non network scene + no game started
		if(isNetworkGame && !GameNetworkController.networkInstance.gameHosted) {
			tweenAlpha.enabled = false;
			widget.alpha = 0;
			return;
		}

		// The timeout starts only once the popup is fully opaque, and is cancelled whenever it
		// fades.
		if(widget.alpha >= 1) {
			if(!opened) {
				opened = true;
				StartCoroutine("Timeout");
			}
			
			int hit = CheckTouch();
			// Touching inside restarts the countdown; touching outside closes the popup at once.
			if(hit == 1) {
				// inside
				StopCoroutine("Timeout");
				StartCoroutine("Timeout");
			}
			else if(hit == -1) {
				// outside
				StopCoroutine("Timeout");
				TweenAlpha.Begin(gameObject, 0.15f, 0);
			}
		}
		else {
			StopCoroutine("Timeout");
			opened = false;
		}
	}

	/// <summary>
	/// Returns 1 for a hit on one of this popup's colliders, -1 for any other touch, and 0 when
	/// there is no touch.
	/// </summary>
	private int CheckTouch()
	{
		Vector3 touchPos = Vector3.zero;
		if(Input.touchCount > 0) {
			touchPos = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
		}
		else if(Input.GetMouseButtonDown(0)) {
			touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
		else {
			// no hit
			return 0;
		}
		
		// touch
		RaycastHit hitInfo;
		bool rayWasCast = Physics.Raycast(touchPos,
		                                  Vector3.forward,
		                                  out hitInfo,
		                                  Mathf.Infinity,
		                                  1 << 5);
		
		if(rayWasCast) {
			foreach(Collider collider in colliders) {
				if(hitInfo.collider == collider) {
					// inside
					return 1;
				}
			}
		}

		// outside
		return -1;
	}
	
	IEnumerator Timeout()
	{
		yield return new WaitForSeconds(timeout);
		TweenAlpha.Begin(gameObject, 0.15f, 0);
	}
}
