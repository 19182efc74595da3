/// <summary>
/// Two partners, the tricks they won this round and their game score.
/// </summary>
public class Team
{
    public readonly Player firstPlayer;
    public readonly Player secondPlayer;

    /// <summary>
    /// Game points so far; written by RefereeEngine at the end of each round.
    /// </summary>
    public int? score = 0;
    private CardStack cardStack = new CardStack();

    public Team(Player firstPlayer, Player secondPlayer)
    {
        this.firstPlayer = firstPlayer;
        this.secondPlayer = secondPlayer;
    }

    public Player FirstPlayer
    {
        get { return firstPlayer; }
    }

    public Player SecondPlayer
    {
        get { return secondPlayer; }
    }

    public int? Score
    {
        get { return score; }
    }

    public CardStack CardStack
    {
        get { return cardStack; }
    }

    public bool contains(Player p)
    {
        return p != null && (p == firstPlayer || p == secondPlayer);
    }

    public void resetScore()
    {
        score = 0;
    }
}
