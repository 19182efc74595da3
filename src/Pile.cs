using System.Collections.Generic;

/// <summary>
/// The cards not seen yet this round, that is not yet played. Table.add tells it of each played
/// card, so it also knows who played the king and the queen of trump (Baloot).
/// GameModel.prepareNextRound refills it.
/// </summary>
public class Pile
{
    private List<CardModel> unseen = new List<CardModel>();
    private CardColor trumpColor;
    private Player kingPlayer, queenPlayer;

    public Pile()
    {
        reset();
    }

    /// <summary>
    /// All 32 cards unseen again, no trump, no Baloot.
    /// </summary>
    public void reset()
    {
        unseen.Clear();
        unseen.AddRange(CardDeckModel.Instance.Cards);
        trumpColor = CardColor.NONE;
        kingPlayer = queenPlayer = null;
    }

    /// <summary>
    /// The pile ranks cards with this trump from now on (NONE for Sun).
    /// </summary>
    public void DecideTrumpColor(CardColor trump)
    {
        trumpColor = trump;
    }

    /// <summary>
    /// True when no unseen card of the card's colour ranks above it. The pile holds the shared
    /// deck's card objects, so cards are matched by colour and value.
    /// </summary>
    public bool AmITheHighestColor(CardModel card)
    {
        foreach (CardModel c in unseen)
        {
            if (c.color == card.color && c.compareTo(card, trumpColor) > 0)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Removes a played card from the unseen ones and notes who played the trump king and queen.
    /// </summary>
    public void cardPlayed(Player p, CardModel card)
    {
        unseen.RemoveAll(c => c.color == card.color && c.value == card.value);
        if (card.color == trumpColor && card.value == CardValue.KING)
            kingPlayer = p;
        if (card.color == trumpColor && card.value == CardValue.QUEEN)
            queenPlayer = p;
    }

    /// <summary>
    /// The player who held both the king and the queen of trump this round, or null (always null
    /// in Sun).
    /// </summary>
    public Player BalootPlayer
    {
        get
        {
            if (trumpColor == CardColor.NONE || kingPlayer != queenPlayer)
                return null;
            return kingPlayer;
        }
    }
}
