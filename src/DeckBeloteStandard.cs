/*
 * Builds the 32-card Belote deck. It loads the card atlas for the card set the player has selected
 * in the store. It then makes one card definition per rank (A, 7 to 10, J, Q, K) for each of the
 * four suits. Each definition is wrapped in a deck item with a count of one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DeckBeloteStandard : CardDeck {
  public UIAtlas Atlas;
  public CardStock Stock;

  public DeckBeloteStandard() {
  }

  public override void Initialize() {
    // The folder comes from the store's selected card index, so index 6 loads
    // "CardSets/6/CardsAtlas". If that asset is missing or is not a UIAtlas, the as-cast leaves
    // Atlas null.
    Atlas = Resources.Load(string.Format("CardSets/{0}/CardsAtlas", GlobalGameObject.game.storeManager.CardIndex), typeof(UIAtlas)) as UIAtlas;

    String[] suits = new String[] {"Heart", "Spade", "Diamond", "Club"};

    List<CardDef> defs = new List<CardDef>();

    for(int j = 0; j < suits.Length; j++) {
      String suit = suits[j];

      defs.Add(new CardDef(Atlas, Stock, "A", suit));
      defs.Add(new CardDef(Atlas, Stock, "7", suit));
      defs.Add(new CardDef(Atlas, Stock, "8", suit));
      defs.Add(new CardDef(Atlas, Stock, "9", suit));
      defs.Add(new CardDef(Atlas, Stock, "10", suit));
      defs.Add(new CardDef(Atlas, Stock, "J", suit));
      defs.Add(new CardDef(Atlas, Stock, "Q", suit));
      defs.Add(new CardDef(Atlas, Stock, "K", suit));
    }

    // 4 suits times 8 ranks gives 32 definitions, so the loop below fills every slot of this array
    // exactly.
    this.m_itemList = new CardDeck.DeckItem [32];

    for(int i = 0; i < defs.Count; i++) {
      CardDeck.DeckItem item = new CardDeck.DeckItem();
      item.Count = 1;
      item.Card = defs[i]; 
      this.m_itemList[i] = item;
    }
  }
}
