using System.Collections.Generic;

/// <summary>
/// The trick being played: each player's card in the order played, and the pile of cards not
/// seen yet this round.
/// </summary>
public class Table
{
    internal List<Player> players = new List<Player>();
    private List<CardModel> cards = new List<CardModel>();
    private Pile pile = new Pile();

    public Pile Pile
    {
        get { return pile; }
    }

    /// <summary>
    /// Colour of the first card of the trick; NONE while the table is empty.
    /// </summary>
    public CardColor AskedColor
    {
        get { return cards.Count > 0 ? cards[0].color : CardColor.NONE; }
    }

    public bool Empty
    {
        get { return cards.Count == 0; }
    }

    public bool Complete()
    {
        return cards.Count == 4;
    }

    public void add(Player p, CardModel card)
    {
        players.Add(p);
        cards.Add(card);
        pile.cardPlayed(p, card);
    }

    /// <summary>
    /// The card p put on the table in this trick, or null if p has not played yet.
    /// </summary>
    public CardModel getCard(Player p)
    {
        int index = players.IndexOf(p);
        return index == -1 ? null : cards[index];
    }

    /// <summary>
    /// Takes the trick's cards off the table, in the order played.
    /// </summary>
    public IList<CardModel> removeAll()
    {
        List<CardModel> trick = new List<CardModel>(cards);
        Reset();
        return trick;
    }

    /// <summary>
    /// Clears the trick. The pile keeps its record of the round.
    /// </summary>
    public void Reset()
    {
        players.Clear();
        cards.Clear();
    }
}
