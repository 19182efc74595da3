using System;
using System.Collections.Generic;

/// <summary>
/// Judges tricks and rounds and keeps the teams' game scores.
///
/// A round: each side's card points (the last trick adds 10, the ground) and the projects of the
/// side with the best project (Sira 20, Fifty 50, Hundred 100, Fourhundred 400). The taker's side
/// must score more than the other side; if not, the other side takes all of the round's points
/// and the projects. Game points: Sun card points / 5 (130 give 26), Hokm card points / 10
/// rounded so that both sides add up to 16; projects Sira 4/2, Fifty 10/5, Hundred 20/10
/// (Sun/Hokm), Fourhundred 40. Doubling multiplies all that by doubleFactor - 1. Baloot (the king
/// and queen of trump in one hand) gives its holder 2 game points, never multiplied and never
/// lost. After a Gahwa the side that wins the round wins the game. The game is won at 152.
/// </summary>
public class RefereeEngine
{
    private const int WinningScore = 152;

    private GameModel model;

    public RefereeEngine(GameModel model)
    {
        this.model = model;
    }

    /// <summary>
    /// The player whose card takes the trick now on the table (null on an empty table).
    /// </summary>
    public Player RoundWinnerPlayer
    {
        get
        {
            Table table = model.Table;
            CardComparator comparator = CardComparator.instance(model.TrumpColor, table.AskedColor);
            Player winner = null;
            foreach (Player p in table.players)
            {
                CardModel card = table.getCard(p);
                if (winner == null || comparator.Compare(card, table.getCard(winner)) > 0)
                    winner = p;
            }
            return winner;
        }
    }

    /// <summary>
    /// The team that has won the game: the one at 152 or more and ahead of the other; null while
    /// the game goes on (also when both sides stand level at 152 or more).
    /// </summary>
    public Team GameWinner
    {
        get
        {
            int first = model.FirstTeam.Score.GetValueOrDefault();
            int second = model.SecondTeam.Score.GetValueOrDefault();
            if (Math.Max(first, second) < WinningScore || first == second)
                return null;
            return first > second ? model.FirstTeam : model.SecondTeam;
        }
    }

    /// <summary>
    /// Card points of the tricks the team has won so far this round (without the ground).
    /// </summary>
    public int GetCardStackScore(Team team, CardColor trump)
    {
        int sum = 0;
        foreach (CardModel card in team.CardStack.Cards)
        {
            sum += card.getPoints(trump);
        }
        return sum;
    }

    /// <summary>
    /// Scores the round that has just been played and adds the game points to the teams' scores.
    /// "Ours" is localPlayerTeam, "theirs" the other team; winnerTeam took the last trick. The outs
    /// are what the round result screen shows: ourPoints and theirPoints the card points of the
    /// tricks (row 1), ourGround and theirGround the 10 of the last trick (row 2), ourProjects and
    /// theirProjects the projects that count (rows 3 to 7, empty for the side without the best
    /// project), ourSum and theirSum the card points of rows 1 to 7 with Baloot's 20 (row 8),
    /// themBaloot and usBaloot which side showed Baloot, ourAdded and theirAdded the game points
    /// added to each score (row 9).
    /// </summary>
    public RoundResult getResultAndUpdateScore(Team localPlayerTeam, Team winnerTeam,
                                               out int ourPoints, out int theirPoints,
                                               out int ourGround, out int theirGround,
                                               out int ourSum, out int theirSum,
                                               out List<Project> ourProjects, out List<Project> theirProjects,
                                               out bool themBaloot, out bool usBaloot,
                                               out int ourAdded, out int theirAdded)
    {
        Team us = localPlayerTeam;
        Team them = model.getOppositeTeam(us);
        CardColor trump = model.TrumpColor;
        bool sun = trump == CardColor.NONE;
        int doubleFactor = GameNetworkController.networkInstance.doubleFactor;
        int multiplier = Math.Max(1, doubleFactor - 1);

        ourPoints = GetCardStackScore(us, trump);
        theirPoints = GetCardStackScore(them, trump);
        ourGround = winnerTeam == us ? 10 : 0;
        theirGround = winnerTeam == them ? 10 : 0;

        Team projectTeam = GetProjectWinningTeam();
        ourProjects = GetProjects(us, projectTeam);
        theirProjects = GetProjects(them, projectTeam);
        int ourProjectPoints = 0, theirProjectPoints = 0, projectGamePoints = 0;
        foreach (Project p in ourProjects)
        {
            ourProjectPoints += p.GetScore();
            projectGamePoints += GetProjectGamePoints(p, sun);
        }
        foreach (Project p in theirProjects)
        {
            theirProjectPoints += p.GetScore();
            projectGamePoints += GetProjectGamePoints(p, sun);
        }

        Team balootTeam = model.getTeam(model.Table.Pile.BalootPlayer);
        usBaloot = balootTeam == us;
        themBaloot = balootTeam == them;
        ourSum = ourPoints + ourGround + ourProjectPoints + (usBaloot ? 20 : 0);
        theirSum = theirPoints + theirGround + theirProjectPoints + (themBaloot ? 20 : 0);

        // The contract: the taker's side needs more card and project points than the other side.
        int ourTotal = ourPoints + ourGround + ourProjectPoints;
        int theirTotal = theirPoints + theirGround + theirProjectPoints;
        bool weTook = model.getTeam(model.Taker) == us;
        bool failed = weTook ? ourTotal <= theirTotal : theirTotal <= ourTotal;
        Team roundWinner = (weTook != failed) ? us : them;

        if (failed)
        {
            ourAdded = roundWinner == us ? (sun ? 26 : 16) + projectGamePoints : 0;
            theirAdded = roundWinner == them ? (sun ? 26 : 16) + projectGamePoints : 0;
        }
        else
        {
            ourAdded = GetRoundedPoints(ourPoints + ourGround, theirPoints + theirGround, sun);
            theirAdded = (sun ? 26 : 16) - ourAdded;
            if (projectTeam == us)
                ourAdded += projectGamePoints;
            else
                theirAdded += projectGamePoints;
        }
        ourAdded = ourAdded * multiplier + (usBaloot ? 2 : 0);
        theirAdded = theirAdded * multiplier + (themBaloot ? 2 : 0);

        if (doubleFactor >= 6)
        {
            // Gahwa: the side that wins the round wins the game, the other side gets nothing.
            if (roundWinner == us)
            {
                ourAdded = Math.Max(ourAdded, WinningScore - us.Score.GetValueOrDefault());
                theirAdded = 0;
            }
            else
            {
                theirAdded = Math.Max(theirAdded, WinningScore - them.Score.GetValueOrDefault());
                ourAdded = 0;
            }
        }
        us.score = us.Score.GetValueOrDefault() + ourAdded;
        them.score = them.Score.GetValueOrDefault() + theirAdded;
        return failed ? RoundResult.FAILED_CONTRACT : RoundResult.WON_CONTRACT;
    }

    /// <summary>
    /// Game points of one side's card points, so that both sides add up to 26 in Sun (points / 5)
    /// and to 16 in Hokm (points / 10). The side with more points is rounded (in Hokm a 5 rounds
    /// down), the other side gets the rest.
    /// </summary>
    private static int GetRoundedPoints(int points, int otherPoints, bool sun)
    {
        if (points < otherPoints)
            return (sun ? 26 : 16) - GetRoundedPoints(otherPoints, points, sun);
        return sun ? (points * 2 + 5) / 10 : (points + 4) / 10;
    }

    private static int GetProjectGamePoints(Project project, bool sun)
    {
        if (project.type == ProjectType.Fourhundred)
            return 40;
        return sun ? project.GetScore() / 5 : project.GetScore() / 10;
    }

    /// <summary>
    /// The team of the player with the best project, found as GameNetworkController does while
    /// the round is played: from the player after the dealer round the table, a later player
    /// winning only with a strictly better project. Null when nobody has a project.
    /// </summary>
    private Team GetProjectWinningTeam()
    {
        Player top = null;
        Player p = model.CurrentDistributer;
        for (int i = 0; i < model.Players.Length; i++)
        {
            p = model.getNextPlayer(p);
            if (p.hand.projects.Count == 0)
                continue;
            if (top == null || p.hand.projects[0].CompareTo(top.hand.projects[0]) > 0)
                top = p;
        }
        return top == null ? null : model.getTeam(top);
    }

    private static List<Project> GetProjects(Team team, Team projectTeam)
    {
        List<Project> projects = new List<Project>();
        if (team == projectTeam)
        {
            projects.AddRange(team.FirstPlayer.hand.projects);
            projects.AddRange(team.SecondPlayer.hand.projects);
        }
        return projects;
    }
}
