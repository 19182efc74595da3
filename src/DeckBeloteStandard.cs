using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Builds the 32-card deck: four suits of eight ranks each, one copy of every card, using the atlas
/// of the card set chosen in the store.
/// </summary>
public class DeckBeloteStandard : CardDeck {
  public UIAtlas Atlas;
  public CardStock Stock;

  public DeckBeloteStandard() {
  }

  public override void Initialize() {
    Atlas = Resources.Load(string.Format("CardSets/{0}/CardsAtlas", GlobalGameObject.game.storeManager.CardIndex), typeof(UIAtlas)) as UIAtlas;

    String[] suits = new String[] {"Heart", "Spade", "Diamond", "Club"};

    List<CardDef> def = new List<CardDef>();

    for(int j = 0; j < suits.Length; j++) {
      int k = j * 13;
      String t = suits[j];

      def.Add(new CardDef(Atlas, Stock, "A", t));
      def.Add(new CardDef(Atlas, Stock, "7", t));
      def.Add(new CardDef(Atlas, Stock, "8", t));
      def.Add(new CardDef(Atlas, Stock, "9", t));
      def.Add(new CardDef(Atlas, Stock, "10", t));
      CardDef cJ = new CardDef(Atlas, Stock, "J", t);
      def.Add(cJ);
      CardDef cQ = new CardDef(Atlas, Stock, "Q", t);
      def.Add(cQ);
      CardDef cK = new CardDef(Atlas, Stock, "K", t);
      def.Add(cK);
    }

    // The array size is fixed at 32, matching 4 suits times 8 ranks; adding a rank or suit above
    // would overflow it.
    this.m_itemList = new CardDeck.DeckItem [32];

    for(int i = 0; i < def.Count; i++) {
      CardDeck.DeckItem item = new CardDeck.DeckItem();
      item.Count = 1;
      item.Card = def[i]; 
      this.m_itemList[i] = item;
    }
  }
}
