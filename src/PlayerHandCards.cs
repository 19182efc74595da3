using UnityEngine;

/// <summary>
/// The hand of a person: the local player's, whose faces are shown and whose cards are played by
/// a tap, or a remote player's, whose cards are put on the table when the play arrives.
/// </summary>
public class PlayerHandCards : HandCards {

	/// <summary>
	/// Plays the card at index as if it were tapped: it goes to the table and the play is sent.
	/// </summary>
	public override CardModel ChooseCardToPlay(int index) {
		foreach (GameObject cardObject in cardObjects) {
			PlayerCardController controller = cardObject.GetComponent<PlayerCardController>();
			controller.DisableCard();
			controller.SetDimmed(false);
		}
		CardModel card = player.Hand.getCard(index);
		PutCardOnTable(index);
		GameNetworkController.networkInstance.IChooseThisCard(index);
		return card;
	}

	/// <summary>
	/// Enables the cards that may be played (the asked colour when the hand holds it, else any
	/// card) and dims the others.
	/// </summary>
	public override void AskUserToPlay() {
		CardColor asked = model.Table.Empty ? CardColor.NONE : model.Table.AskedColor;
		bool mustFollow = player.Hand.containsColor(asked);
		for (int i = 0; i < cardObjects.Count; i++) {
			bool playable = !mustFollow || player.Hand.getCard(i).Color == asked;
			PlayerCardController controller = cardObjects[i].GetComponent<PlayerCardController>();
			if (playable)
				controller.EnableCard();
			else
				controller.DisableCard();
			controller.SetDimmed(!playable);
		}
	}
}
