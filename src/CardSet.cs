/*
 * Base for ordered collections of CardModel, with an optional GameModel for subclasses; provides
 * lookup, duplicate-rejecting insertion, order-sensitive equality and the index searches the AI
 * uses. The searches rank cards with CardModel.compareTo under a given trump colour and return
 * positions in the list; the colour-filtered ones return -1 when nothing matches, while those that
 * start from cards[0] need a non-empty set.
 */
using System.Collections.Generic;
using System.Text;

public abstract class CardSet
{
    protected internal List<CardModel> cards;
    protected GameModel model;

    public CardSet()
    {
        cards = new List<CardModel>();
    }

    public CardSet(GameModel model) : this()
    {
        this.model = model;
    }

    /// <summary>
    /// Matches with ==, not Equals, and returns the first position or -1.
    /// </summary>
    public int GetCardIndex(CardModel c)
    {
        int index = 0;
        foreach (CardModel card in cards)
        {
            if (card == c)
                return index;
            index++;
        }
        return -1;
    }

    public virtual CardModel getCard(int index)
    {
        return cards[index];
    }

    /// <summary>
    /// Returns the first card with this value and colour, or null when none is held.
    /// </summary>
    public virtual CardModel getCard(CardValue cardValue, CardColor cardColor)
    {
        foreach (CardModel card in cards)
        {
            if (card.Value.Equals(cardValue) && card.Color.Equals(cardColor))
            {
                return card;
            }
        }
        return null;
    }

    public virtual List<CardModel> Cards
    {
        get { return cards; }
    }

    /// <summary>
    /// Sorts the cards by a given comparable
    /// </summary>
    /// <param name="comparator"></param>
    public virtual void sort(IComparer<CardModel> comparator)
    {
        cards.Sort(comparator);
    }

    /// <summary>
    /// Returns a string containing all the cards
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        foreach (CardModel c in cards)
        {
            sb.Append(c);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Overrides the equals function by memberwise comparison
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(object obj)
    {
        if (this == obj)
            return true;
        if (!(obj is CardSet))
            return false;
        CardSet d = (CardSet)obj;
        if (cards.Count != d.cards.Count)
            return false;
        for (int i = 0; i < cards.Count; i++)
        {
            if (!cards[i].Equals(d.cards[i]))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Returns false without adding when an equal card is already present, so the set holds no
    /// duplicates by Equals.
    /// </summary>
    public virtual bool addCard(CardModel card)
    {
        if (contains(card))
            return false;
        cards.Add(card);
        return true;
    }

    public virtual bool removeCard(CardModel card)
    {
        return cards.Remove(card);
    }

    public virtual void reset()
    {
        cards.Clear();
    }

    /// <summary>
    /// Returns whether the card set contains a given card
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public virtual bool contains(CardModel card)
    {
        return cards.Contains(card);
    }

    public virtual bool containsColor(CardColor color)
    {
        foreach (var card in cards)
        {
            if (card.Color == color)
                return true;
        }
        return false;
    }

    public virtual bool containsOtherColorThan(CardColor color)
    {
        foreach (var card in cards)
        {
            if (card.Color != color)
                return true;
        }
        return false;
    }

    public virtual int Size
    {
        get { return cards.Count; }
    }

    /// <summary>
    /// Returns 1 if any held card of the same colour beats the given card under trump, otherwise
    /// -1; it never returns 0.
    /// </summary>
    public virtual int compareTo(CardModel card, CardColor trumpColor)
    {
        foreach (CardModel c in cards)
        {
            if (c.Color == card.Color && c.compareTo(card, trumpColor) > 0)
                return 1;
        }
        return -1;
    }

    /// <summary>
    /// Gets the best matching index with the color (if not found -> -1)
    /// </summary>
    /// <param name="color"></param>
    /// <param name="trump"></param>
    /// <returns></returns>
    public int GetBestCardIndexWithColor(CardColor color, CardColor trump)
    {
        CardModel maxCard = null;
        int index = 0;
        int retIndex = -1;
        foreach (CardModel card in cards)
        {
            if (card.color == color)
            {
                if(maxCard == null)
                {
                    maxCard = card;
                    retIndex = index;
                }
                else if (card.compareTo(maxCard, trump) > 0)
                {
                    maxCard = card;
                    retIndex = index;
                }
            }
            index++;
        }
        return retIndex;
    }

    /// <summary>
    /// Mirror of GetBestCardIndexWithColor: keeps the strictly lower card, earliest on ties, and
    /// returns -1 if the colour is absent.
    /// </summary>
    protected int GetWorstCardIndexWithColor(CardColor color, CardColor trump)
    {
        CardModel worstCard = null;
        int index = 0;
        int retIndex = -1;
        foreach (CardModel card in cards)
        {
            if (card.color == color)
            {
                if (worstCard == null)
                {
                    worstCard = card;
                    retIndex = index;
                }
                else if (card.compareTo(worstCard, trump) < 0)
                {
                    worstCard = card;
                    retIndex = index;
                }
            }
            index++;
        }
        return retIndex;
    }

    /// <summary>
    /// Starts from cards[0], so an empty set throws; ties keep the earlier index.
    /// </summary>
    protected int GetMyBestCardIndex(CardColor trump)
    {
        CardModel maxCard = cards[0];
        int index = 0;
        int retIndex = 0;
        foreach (CardModel card in cards)
        {
            if (card.compareTo(maxCard, trump) > 0)
            {
                maxCard = card;
                retIndex = index;
            }
            index++;
        }
        return retIndex;
    }

    /// <summary>
    /// Yields one index per non-trump enum colour present in the hand, in enum declaration order,
    /// each pointing to that colour's best card; the list can be empty.
    /// </summary>
    protected IList<int> GetMyBestCardsWithoutTrumpColorIndex(CardColor trump)
    {
        CardModel maxCard = cards[0];
        int index = 0;
        IList<int> retIndecies = new List<int>();
        foreach (CardColor color in System.Enum.GetValues(typeof(CardColor)))
        {
            if (color != trump)
            {
                index = GetBestCardIndexWithColor(color, trump);
                if (index != -1)
                    retIndecies.Add(index);
            }
        }
        return retIndecies;
    }

    /// <summary>
    /// Returns -1 when every held card is trump.
    /// </summary>
    protected int GetMyBestCardWithOutTrump(CardColor trump)
    {
        IList<int> indecies = GetMyBestCardsWithoutTrumpColorIndex(trump);
        if (indecies.Count == 0)
            return -1;
        int retIndex = indecies[0];
        CardModel maxCard = cards[retIndex];
        foreach (int idx in indecies)
        {
            CardModel card = cards[idx];
            // Keeps the card that beats the one kept so far, so this yields the highest of the
            // per-colour best cards.
            if (maxCard.compareTo(card, trump) < 0)
            {
                maxCard = card;
                retIndex = idx;
            }
        }
        return retIndex;
    }

    /// <summary>
    /// Starts from cards[0], so an empty set throws; ties keep the earlier index.
    /// </summary>
    protected int GetMyWorstCardIndex(CardColor trump)
    {
        CardModel minCard = cards[0];
        int index = 0;
        int retIndex = 0;
        foreach (CardModel card in cards)
        {
            if (card.compareTo(minCard, trump) < 0)
            {
                minCard = card;
                retIndex = index;
            }
            index++;
        }
        return retIndex;
    }

    /// <summary>
    /// Gets the index of the worst card if the worst are nontrump
    /// </summary>
    /// <param name="trump"></param>
    /// <returns></returns>
    protected int GetMyWorstCardIndexNonTrump(CardColor trump)
    {
        CardModel minCard = null;
        int index = 0;
        int retIndex = 0;
        foreach (CardModel card in cards)
        {
            if (card.Color != trump)
            {
                if (minCard == null)
                {
                    minCard = cards[index];
                    retIndex = index;
                }
                else if (card.compareTo(minCard, trump) < 0)
                {
                    minCard = card;
                    retIndex = index;
                }
            }
            index++;
        }
        return retIndex;
    }
}
