using System;
using System.Collections.Generic;

    /// <summary>
    /// The deck of all Cards.
    /// 
    /// Houses the methods to draw and shuffle Cards.
    /// 
    /// </summary>
    public class CardDeckModel : CardSet
    {
        /// <summary>
        /// A single shared deck, built once when the class loads. The private constructor keeps
        /// other code from making more.
        /// </summary>
        protected internal static readonly CardDeckModel cardDeck = new CardDeckModel();

        /// <summary>
        /// Initialises the CardDeck holding all Cards. </summary>
        private CardDeckModel()
        {
            init();
        }

        public static CardDeckModel Instance { get { return cardDeck; } }

        /// <summary>
        /// Initialises the CardDeck. </summary>
        protected internal virtual void init()
        {
            foreach (CardColor cc in Enum.GetValues(typeof(CardColor)))
            {
                if (cc == CardColor.NONE)
                {
                    continue;
                }
                foreach (CardValue cv in Enum.GetValues(typeof(CardValue)))
                {
                    addCard(new CardModel(cc, cv, null));
                }
            }
        }

        /// <summary>
        /// removes the top most card. Returns null if deck is empty. </summary>
        /// <returns> returns null if deck is empty </returns>
        public virtual CardModel removeCardOnTop()
        {
            // The top card is index 0. RemoveAt(0) shifts every remaining card down.
            if (cards.Count > 0)
            {
                CardModel c = cards[0];
                cards.RemoveAt(0);
                return c;
            }
            return null;
        }

        public virtual void shuffle()
        {
            FisherYatesShuffle(cards);
        }

        /// <summary>
        /// Fisher–Yates: each position i swaps with a random index in [i, n), so every order is
        /// equally likely. The list is shuffled in place and the same list is returned.
        /// </summary>
        private static List<CardModel> FisherYatesShuffle(List<CardModel> list)
        {

            System.Random random = new System.Random();

            CardModel swap;

            int n = list.Count;
            // An empty or one-card list comes back unchanged.
            for (int i = 0; i < n; i++)
            {
                // NextDouble is below 1, so r stays below n. For example, n=52 and i=50 give r of
                // 50 or 51.
                int r = i + (int)(random.NextDouble() * (n - i));
                swap = list[r];
                list[r] = list[i];
                list[i] = swap;
            }

            return list;
        }

        public virtual void addCards(CardSet cardSet)
        {
            foreach (CardModel c in cardSet.cards)
            {
                addCard(c);
            }
        }

        public override int compareTo(CardModel card, CardColor trumpColor)
        {
            // Cards in the deck are not ranked, and every call throws.
            throw new NotSupportedException();
        }

    }
