/*
 * A popup that fades in on start, showing customMessage when one is set, then reports a Yes or No
 * choice through GlobalGameObject.game.Confirm and fades out before destroying itself.
 */
using UnityEngine;

public class ConfirmationPopup : MonoBehaviour {
    private UIPanel panel;
    public UILabel messageLabel;

    public string customMessage;
    public float tweenTime = 0.2f;

    void Awake()
    {
        panel = GetComponent<UIPanel>();
    }

    // Use this for initialization
    void Start () {

        // Starting fully transparent lets the tween fade the panel in from invisible.
        panel.alpha = 0;
        if (!string.IsNullOrEmpty(customMessage))
        {
            messageLabel.text = customMessage;
        }

        TweenAlpha.Begin(gameObject, tweenTime, 1);
    }
	
    public void Yes()
    {
        GlobalGameObject.game.Confirm(true);
        Close();
    }

    public void No()
    {
        GlobalGameObject.game.Confirm(false);
        Close();
    }

    public void Close()
    {
        // The object is destroyed only once the fade-out finishes.
        TweenAlpha.Begin(gameObject, tweenTime, 0).AddOnFinished(delegate() {
            Destroy(gameObject);
        });
    }
}
