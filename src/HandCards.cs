using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The card objects of one seat. cardObjects follows the order of player.Hand, except that the card
/// this hand has on the table stays at tableIndex until the trick is taken (tableIndex is -1 when
/// there is none). Faces are shown only for the local player's hand.
/// </summary>
public abstract class HandCards : MonoBehaviour {

	public Player player;
	public GameModel model;
	public HandCardPosition handCardPosition;
	public Transform pos;
	public Transform tablePos;
	public int tableIndex = -1;
	public List<GameObject> cardObjects = new List<GameObject>();

	/// <summary>
	/// Distance between two neighbouring cards of the hand.
	/// </summary>
	public float spacing = 30;
	public float flyTime = 0.2f;

	GameObject leavingCard;

	/// <summary>
	/// True while a card of this hand is still flying, the one going to a trick winner included.
	/// </summary>
	public bool waitingForFly {
		get {
			foreach (GameObject cardObject in cardObjects) {
				if (cardObject.GetComponent<Card>().flying)
					return true;
			}
			return leavingCard != null;
		}
	}

	public abstract CardModel ChooseCardToPlay(int index);

	public virtual void AskUserToPlay() {
	}

	public void DistributeCards(CardDeck deck, CardDef def) {
		Card card = deck.CreateCardAndMoveToPosition(deck.transform.position, def, Quaternion.identity, 1);
		card.transform.parent = pos;
		card.ShowFace(player.ID == PhotonNetwork.player.ID);
		card.GetComponent<PlayerCardController>().handCards = this;
		cardObjects.Add(card.gameObject);
		Layout();
	}

	/// <summary>
	/// Puts cardObjects in the order of player.Hand and moves the cards to their places. The deck
	/// and b (always true) are not needed for that.
	/// </summary>
	public void SortCards(CardDeck deck, bool b) {
		List<GameObject> sorted = new List<GameObject>();
		foreach (CardModel card in player.Hand.Cards) {
			foreach (GameObject cardObject in cardObjects) {
				if (cardObject.GetComponent<Card>().Definition == card.def)
					sorted.Add(cardObject);
			}
		}
		foreach (GameObject cardObject in cardObjects) {
			if (!sorted.Contains(cardObject))
				sorted.Add(cardObject);
		}
		cardObjects = sorted;
		Layout();
	}

	public void PutCardOnTable(int index) {
		tableIndex = index;
		GameObject cardObject = cardObjects[index];
		Card card = cardObject.GetComponent<Card>();
		card.ShowFace(true);
		cardObject.GetComponent<PlayerCardController>().SetDimmed(false);
		cardObject.transform.parent = tablePos;
		card.SetFlyTarget(cardObject.transform.position, tablePos.position, flyTime, 0, null);
		Layout();
	}

	/// <summary>
	/// Sends the table card to the trick winner, where it is destroyed.
	/// </summary>
	public void RemoveCardOnTable(Transform winnerPos) {
		GameObject cardObject = cardObjects[tableIndex];
		cardObjects.RemoveAt(tableIndex);
		tableIndex = -1;
		leavingCard = cardObject;
		cardObject.GetComponent<Card>().SetFlyTarget(cardObject.transform.position, winnerPos.position, flyTime, 0, () => {
			Destroy(cardObject);
		});
	}

	public void Reset() {
		foreach (GameObject cardObject in cardObjects) {
			Destroy(cardObject);
		}
		cardObjects.Clear();
		tableIndex = -1;
	}

	/// <summary>
	/// Lines the hand's cards up around pos: across for SOUTH and NORTH, down for WEST and EAST.
	/// </summary>
	void Layout() {
		int count = cardObjects.Count - ((tableIndex >= 0) ? 1 : 0);
		Vector3 step = (handCardPosition == HandCardPosition.WEST || handCardPosition == HandCardPosition.EAST) ? new Vector3(0, spacing, 0) : new Vector3(spacing, 0, 0);
		Vector3 place = pos.position - step * ((count - 1) / 2f);
		for (int i = 0; i < cardObjects.Count; i++) {
			if (i == tableIndex)
				continue;
			Transform card = cardObjects[i].transform;
			card.GetComponent<Card>().SetFlyTarget(card.position, place, flyTime, 0, null);
			place = place + step;
		}
	}
}
