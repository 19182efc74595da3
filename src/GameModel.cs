using System;

/// <summary>
/// The state of a game: four players in turn order, two teams, the dealer, whose turn it is, the
/// bid card, the trump and the trick on the table.
///
/// Players[0..3] are, in turn order, FirstTeam.FirstPlayer, SecondTeam.FirstPlayer,
/// FirstTeam.SecondPlayer and SecondTeam.SecondPlayer, the order in which
/// GameNetworkController.startGameController seats them round the table, so partners sit
/// opposite. Dealing, bidding and play go from a player to the next one in this order. The first
/// dealer is SecondTeam.SecondPlayer, so FirstTeam.FirstPlayer bids and leads first.
/// </summary>
public class GameModel
{
    public readonly Player[] players;
    public readonly Team firstTeam, secondTeam;
    public Player currentPlayer;
    public CardModel bidCard;
    public CardColor trumpColor = CardColor.NONE;
    private Player currentDistributer;
    private Table table = new Table();

    public GameModel()
    {
        players = new Player[4];
        for (int i = 0; i < players.Length; i++)
        {
            players[i] = new Player(this);
        }
        firstTeam = new Team(players[0], players[2]);
        secondTeam = new Team(players[1], players[3]);
        currentDistributer = players[3];
        currentPlayer = getNextPlayer(currentDistributer);
    }

    public Player[] Players
    {
        get { return players; }
    }

    public Team FirstTeam
    {
        get { return firstTeam; }
    }

    public Team SecondTeam
    {
        get { return secondTeam; }
    }

    public Table Table
    {
        get { return table; }
    }

    public Player CurrentPlayer
    {
        get { return currentPlayer; }
        set { currentPlayer = value; }
    }

    /// <summary>
    /// The dealer of this round.
    /// </summary>
    public Player CurrentDistributer
    {
        get { return currentDistributer; }
    }

    public CardModel BidCard
    {
        get { return bidCard; }
        set { bidCard = value; }
    }

    /// <summary>
    /// NONE in Sun and before the contract is decided.
    /// </summary>
    public CardColor TrumpColor
    {
        get { return trumpColor; }
        set { trumpColor = value; }
    }

    /// <summary>
    /// The player who took the contract this round, or null while nobody has.
    /// </summary>
    public Player Taker
    {
        get { return Array.Find(players, p => p.IsTaker); }
    }

    public Player getNextPlayer(Player p)
    {
        return players[(Array.IndexOf(players, p) + 1) % players.Length];
    }

    public void nextPlayer()
    {
        currentPlayer = getNextPlayer(currentPlayer);
    }

    public Team getTeam(Player p)
    {
        if (firstTeam.contains(p))
            return firstTeam;
        if (secondTeam.contains(p))
            return secondTeam;
        return null;
    }

    public Team getOppositeTeam(Team t)
    {
        return t == firstTeam ? secondTeam : firstTeam;
    }

    public Team getMyOppositeTeam(Player p)
    {
        return getOppositeTeam(getTeam(p));
    }

    public Player getMyTeamMate(Player p)
    {
        return getNextPlayer(getNextPlayer(p));
    }

    /// <summary>
    /// The opponent who plays just before p. For the dealer that is the third bidder, who may say
    /// Ashkel like the dealer.
    /// </summary>
    public Player getMyFirstNonTeamMate(Player p)
    {
        return getNextPlayer(getMyTeamMate(p));
    }

    /// <summary>
    /// The opponent who plays just after p.
    /// </summary>
    public Player getMySecondNonTeamMate(Player p)
    {
        return getNextPlayer(p);
    }

    /// <summary>
    /// Moves the deal on to the next player, who deals the next round; the player after him bids
    /// first. Clears the round: hands (cards and projects), the table and its pile, the trump, the
    /// bid card and the taker. Team scores stay, and so does RefereeEngine's game winner. Every
    /// caller passes false.
    /// </summary>
    public void prepareNextRound(bool b)
    {
        currentDistributer = getNextPlayer(currentDistributer);
        currentPlayer = getNextPlayer(currentDistributer);
        foreach (Player p in players)
        {
            p.hand.reset();
            p.IsTaker = false;
            p.HasEkka = false;
        }
        table.Reset();
        table.Pile.reset();
        trumpColor = CardColor.NONE;
        bidCard = null;
    }
}
