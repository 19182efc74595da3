using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A deck of cards: Initialize fills m_itemList with the card definitions, Reset builds the draw
/// pile from it, Shuffle mixes the pile and returns the swaps it made so that every client can
/// repeat them with ShuffleWithSwaps, and PopCardModel takes the top card.
/// </summary>
public class CardDeck : MonoBehaviour {

	/// <summary>
	/// One card definition of the deck and how many copies of it the pile holds.
	/// </summary>
	public class DeckItem {
		public int Count;
		public CardDef Card;
	}

	/// <summary>
	/// The card object copied for every card put on the table (a Card, a PlayerCardController
	/// and a UISprite for the face); set in the scene.
	/// </summary>
	public GameObject cardPrefab;

	protected DeckItem[] m_itemList;

	List<CardDef> pile = new List<CardDef>();

	// Rank texts in the order of CardValue, SEVEN to ACE.
	static readonly string[] valueTexts = new string[] {"7", "8", "9", "10", "J", "Q", "K", "A"};

	public virtual void Initialize() {
	}

	public void Reset() {
		pile.Clear();
		foreach (DeckItem item in m_itemList) {
			for (int i = 0; item != null && i < item.Count; i++) {
				pile.Add(item.Card);
			}
		}
	}

	/// <summary>
	/// Swaps the card at each place i, from the top down, with one at a random place up to i;
	/// result[i] is that place.
	/// </summary>
	public int[] Shuffle() {
		int[] swaps = new int[pile.Count];
		for (int i = pile.Count - 1; i > 0; i--) {
			swaps[i] = Random.Range(0, i + 1);
		}
		ShuffleWithSwaps(swaps);
		return swaps;
	}

	public void ShuffleWithSwaps(int[] swaps) {
		for (int i = Mathf.Min(pile.Count, swaps.Length) - 1; i > 0; i--) {
			CardDef card = pile[i];
			pile[i] = pile[swaps[i]];
			pile[swaps[i]] = card;
		}
	}

	/// <summary>
	/// Takes the top card of the pile; its suit and rank are read from the definition's Symbol and
	/// Text.
	/// </summary>
	public CardModel PopCardModel() {
		CardDef def = pile[pile.Count - 1];
		pile.RemoveAt(pile.Count - 1);
		CardColor color = (CardColor)System.Enum.Parse(typeof(CardColor), def.Symbol, true);
		CardValue value = (CardValue)System.Array.IndexOf(valueTexts, def.Text);
		return new CardModel(color, value, def);
	}

	/// <summary>
	/// Makes a face-up card object under the deck at a world position, turned by rotation and
	/// scaled by scale.
	/// </summary>
	public Card CreateCardAndMoveToPosition(Vector3 position, CardDef def, Quaternion rotation, float scale) {
		GameObject cardObject = Instantiate(cardPrefab) as GameObject;
		cardObject.name = def.Symbol + "-" + def.Text;
		cardObject.transform.parent = transform;
		cardObject.transform.position = position;
		cardObject.transform.localRotation = rotation;
		cardObject.transform.localScale = Vector3.one * scale;
		Card card = cardObject.GetComponent<Card>();
		card.Definition = def;
		card.ShowFace(true);
		return card;
	}
}
