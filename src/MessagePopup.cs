/*
 * A popup that fades in showing its message on Start, and on Close fades out and then destroys
 * itself. Setting OnClick replaces any handler already on its child button.
 */
using UnityEngine;

public class MessagePopup : MonoBehaviour {

	private UIPanel panel;
	[SerializeField]
	private UILabel messageLbl;
	public string message;
	private UIButton btn;
	public EventDelegate OnClick{
		set{
			btn.onClick.Clear();
			btn.onClick.Add(value);
		}
	}
	public float tweenTime=0.2F;

	void Awake(){
		panel=GetComponent<UIPanel>();
		btn=GetComponentInChildren<UIButton>();
	}

	// Use this for initialization
	void Start () {

		messageLbl.text=message;
		panel.alpha=0;
		TweenAlpha.Begin(gameObject, tweenTime, 1);
	}
		
	public void Close(){
		TweenAlpha.Begin(gameObject, tweenTime,0).AddOnFinished(()=>{
			Destroy(gameObject);
		});
	}
}
