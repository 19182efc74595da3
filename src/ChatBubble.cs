using UnityEngine;

/// <summary>
/// A seat's speech bubble: Show fades it in with the text (on its UILabel, itself or a child) and
/// fades it out showTime seconds later.
/// </summary>
public class ChatBubble : MonoBehaviour {

	public float fadeDuration = 0.15f;
	public float showTime = 2;

	public void Show(string text) {
		GetComponentInChildren<UILabel>().text = text;
		TweenAlpha.Begin(gameObject, fadeDuration, 1);
		CancelInvoke();
		Invoke("Hide", showTime);
	}

	public void Hide() {
		CancelInvoke();
		TweenAlpha.Begin(gameObject, fadeDuration, 0);
	}
}
