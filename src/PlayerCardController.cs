using UnityEngine;

/// <summary>
/// Makes a card object tappable: a tap on an enabled card plays it from its hand.
/// </summary>
public class PlayerCardController : MonoBehaviour {

	public HandCards handCards;

	bool playable;

	public void EnableCard() {
		playable = true;
	}

	public void DisableCard() {
		playable = false;
	}

	public void SetDimmed(bool dimmed) {
		UISprite sprite = GetComponentInChildren<UISprite>();
		if (sprite != null)
			sprite.alpha = dimmed ? 0.5f : 1;
	}

	void OnClick() {
		if (playable)
			handCards.ChooseCardToPlay(handCards.cardObjects.IndexOf(gameObject));
	}
}
