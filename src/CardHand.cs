/*
 * Holds one player's hand and drives the computer player from it, in a trick-taking game with
 * trumps and a no-trump mode that a comment calls Sun. AiTakeCard, AiTakeSun and AiTakeColor judge
 * bids from card counts and point sums. AiPlayCard returns an index into the inherited cards list,
 * chosen by reading the shared GameModel's table, pile and even other players' hands through small
 * predicates that compare candidate cards with what is already played. SetupProjects must run
 * before the Has checks, because it builds the project-sorted copy they slice, and it lowers the
 * selected counters to the projects actually found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CardHand : CardSet
{
    /// <summary>
    /// Last comparator used by sort, kept so callers can read the ordering the hand is currently
    /// in.
    /// </summary>
    internal CardComparator comparator;

    /// <summary>
    /// Requested project counts per kind; SetupProjects lowers each one to the number of projects
    /// of that kind it could really form.
    /// </summary>
    public int selectedSira, selected50, selected100, selected400;
    /// <summary>
    /// Projects found so far, filled by the Has checks and trimmed by SetupProjects to the two
    /// strongest; cleared by reset.
    /// </summary>
    public List<Project> projects = new List<Project>();
    /// <summary>
    /// Copy of cards in ProjectCardComparator order, built by SetupProjects; the Has checks read
    /// consecutive runs from it, so they fail on null if called first.
    /// </summary>
    private List<CardModel> projectSortedCards;

    public CardHand(GameModel model)
        : base(model)
    { }

    public override bool removeCard(CardModel card)
    {
        return base.removeCard(card);
    }

    public override bool addCard(CardModel card)
    {
        return base.addCard(card);
    }

    /// <summary>
    /// Clearing projects along with the cards keeps a new deal from reusing project cards of the
    /// last one.
    /// </summary>
    public override void reset()
    {
        base.reset();
        projects.Clear();
    }

    /// <summary>
    /// sorting the hand with the default comparator
    /// </summary>
    public virtual void sort()
    {
        comparator = CardComparator.instance();
        sort(comparator);
    }

    /// <summary>
    /// sorting the hand with a special comparator based on a trump color
    /// </summary>
    /// <param name="trumpColor"></param>
    public virtual void sort(CardColor trumpColor)
    {
        comparator = CardComparator.instance(trumpColor);
        sort(comparator);
    }

    /// <summary>
    /// True only when both opponents already have a card on the table this trick, so no later
    /// opponent can still overtake.
    /// </summary>
    private bool NonTeamMatesPlayedThisTrick()
    {
        CardModel card1 = model.Table.getCard(model.getMyFirstNonTeamMate(model.CurrentPlayer));
        CardModel card2 = model.Table.getCard(model.getMySecondNonTeamMate(model.CurrentPlayer));
        return (card1 != null && card2 != null);
    }

    /// <summary>
    /// Returns the stronger opponent card on the table under trump and led colour, or whichever one
    /// is present, or null if neither has played.
    /// </summary>
    private CardModel GetBestOfNonTeamMateCardsOnTable()
    {
        CardModel card1 = model.Table.getCard(model.getMyFirstNonTeamMate(model.CurrentPlayer));
        CardModel card2 = model.Table.getCard(model.getMySecondNonTeamMate(model.CurrentPlayer));
        if (card1 == null)
            return card2;
        if (card2 == null)
            return card1;
        CardComparator comparator = CardComparator.instance(model.TrumpColor, model.Table.AskedColor);
        return comparator.Compare(card1, card2) > 0 ? card1 : card2;
    }

    /// <summary>
    /// Returns true when the team mate's card already beats the best opponent card; otherwise
    /// returns whether my card at index does.
    /// </summary>
    private bool CompareMyTeamCardToCardsOnTheTable(int index)
    {
        CardModel myCard = cards[index];
        CardModel nonTeamCard = GetBestOfNonTeamMateCardsOnTable();
        CardModel myTeamMateCard = model.Table.getCard(model.getMyTeamMate(model.CurrentPlayer));
        CardComparator comparator = CardComparator.instance(model.TrumpColor, model.Table.AskedColor);
        // First, if team mate played before me
        if (myTeamMateCard != null && comparator.Compare(myTeamMateCard, nonTeamCard) > 0)
            return true;
        // Otherwise, compare my card with the non team mates cards
        return (comparator.Compare(myCard, nonTeamCard) > 0);
    }

    /// <summary>
    /// Unlike the team version, only my card at index is weighed against the best opponent card,
    /// ignoring the team mate.
    /// </summary>
    private bool CompareMyCardToCardsOnTheTable(int index)
    {
        CardModel myCard = cards[index];
        CardModel nonTeamCard = GetBestOfNonTeamMateCardsOnTable();
        CardComparator comparator = CardComparator.instance(model.TrumpColor, model.Table.AskedColor);
        return (comparator.Compare(myCard, nonTeamCard) > 0);
    }

    /// <summary>
    /// True when the team mate's card is winning the trick and the pile check says no higher card
    /// of its colour remains; false if the team mate has not played.
    /// </summary>
    private bool CheckIfMyTeamMatePlayedHisBestCard()
    {
        CardModel myTeamMateCard = model.Table.getCard(model.getMyTeamMate(model.CurrentPlayer));
        CardModel nonTeamCard = GetBestOfNonTeamMateCardsOnTable();

        CardComparator comparator = CardComparator.instance(model.TrumpColor, model.Table.AskedColor);
        if (myTeamMateCard != null && comparator.Compare(myTeamMateCard, nonTeamCard) > 0)
            return model.Table.Pile.AmITheHighestColor(myTeamMateCard);
        return false;
    }

    private bool CompareMyCardToCardPile(int index)
    {
        CardModel myCard = cards[index];
        return model.Table.Pile.AmITheHighestColor(myCard);
    }

    /// <summary>
    /// An opponent who has not played cannot ruff if they still hold the led colour, since they
    /// must follow, or hold no trump at all; an opponent who already played counts as unable. Reads
    /// the opponents' hands directly.
    /// </summary>
    private bool MyNonTeamMatesCantUseTrumpAgainstMe(CardColor color)
    {
        Player p1 = model.getMyFirstNonTeamMate(model.CurrentPlayer);
        Player p2 = model.getMySecondNonTeamMate(model.CurrentPlayer);
        CardModel card1 = model.Table.getCard(p1);
        CardModel card2 = model.Table.getCard(p2);
        bool cantUse1 = true;
        bool cantUse2 = true;
        if (card1 == null)
        {
            cantUse1 = p1.Hand.containsColor(color) || !p1.Hand.containsColor(model.TrumpColor);
        }
        if (card2 == null)
        {
            cantUse2 = p2.Hand.containsColor(color) || !p2.Hand.containsColor(model.TrumpColor);
        }
        return cantUse1 && cantUse2;
    }

    /// <summary>
    /// If the team mate has yet to play and holds my card's colour, the stronger of my card and
    /// their best card in that colour is tested instead, so the team's top card decides. It then
    /// requires the pile check to pass and that neither opponent can trump the colour in play.
    /// </summary>
    private bool CompareMyCardToCardPileAndNonTeamMateHand(int index)
    {
        CardModel myCard = cards[index];
        Player myTeamMate = model.getMyTeamMate(model.CurrentPlayer);
        CardModel myTeamMateCard = model.Table.getCard(myTeamMate);

        if (myTeamMateCard == null && myTeamMate.Hand.containsColor(myCard.Color))
        {
            int bestCardIndex = myTeamMate.Hand.GetBestCardIndexWithColor(myCard.Color, model.TrumpColor);
            if (bestCardIndex != -1)
            {
                myTeamMateCard = myTeamMate.Hand.Cards[bestCardIndex];
                CardComparator comparator = CardComparator.instance(model.TrumpColor, model.Table.AskedColor);
                myCard = comparator.Compare(myCard, myTeamMateCard) > 0 ? myCard : myTeamMateCard;
            }
        }

        // On an empty table my card sets the colour that will be led, otherwise the led colour is
        // what opponents must follow.
        CardColor col = model.Table.Empty ? myCard.color : model.Table.AskedColor;
        return model.Table.Pile.AmITheHighestColor(myCard) && MyNonTeamMatesCantUseTrumpAgainstMe(col);
    }

    private List<CardModel> GetCardsFromIndecies(List<int> indecies)
    {
        List<CardModel> cards = new List<CardModel>();
        foreach (int index in indecies)
        {
            cards.Add(this.cards[index]);
        }
        return cards;
    }

    /// <summary>
    /// An empty list counts as not same-coloured, so an empty run can never form a project.
    /// </summary>
    private bool CardsAreSameColor(List<CardModel> selectedCards)
    {
        if (selectedCards.Count == 0)
            return false;

        CardColor color = selectedCards[0].color;
        foreach (CardModel card in selectedCards)
        {
            if (card.color != color)
                return false;
        }
        return true;
    }

    private bool CardsAreSameValue(List<CardModel> selectedCards)
    {
        if (selectedCards.Count == 0)
            return false;

        CardValue val = selectedCards[0].value;
        foreach (CardModel card in selectedCards)
        {
            if (card.value != val)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Each neighbour must be exactly one project value higher, e.g. values 3, 4, 5 pass while 3,
    /// 4, 6 fail, so the list must already be in ascending project order.
    /// </summary>
    private bool CardsAreConsecutive(List<CardModel> sortedCards)
    {
        for (int i = 0; i < sortedCards.Count - 1; i++)
        {
            if (ProjectCardComparator.GetProjectValue(sortedCards[i + 1].value) - ProjectCardComparator.GetProjectValue(sortedCards[i].value) != 1)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Membership is tested with List.Contains on each project's card list.
    /// </summary>
    private bool CardAlreadyInAnotherProject(CardModel card)
    {
        foreach (Project project in projects)
        {
            if (project.projectCards.Contains(card))
                return true;
        }
        return false;
    }

    private bool CardsAlreadyInAnotherProject(List<CardModel> selectedCards)
    {
        foreach (CardModel card in selectedCards)
        {
            foreach (Project project in projects)
            {
                if (project.projectCards.Contains(card))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// For each kind, strongest first (400, 100, 50, Sira), calls the matching Has check up to
    /// selectedX times; on a failure the counter drops by one and i is stepped back, so the counter
    /// ends at the number of successes. E.g. selected50 = 2 with one run found: success at i=0,
    /// failure at i=1 sets it to 1 and the loop stops. Running bigger kinds first lets their cards
    /// block smaller projects through CardsAlreadyInAnotherProject.
    /// </summary>
    public void SetupProjects(CardColor trump)
    {
        projectSortedCards = new List<CardModel>(cards);
        projectSortedCards.Sort(ProjectCardComparator.instance());

        for (int i = 0; i < selected400; i++)
        {
            if (!Has400(trump))
            {
                selected400--;
                i--;
                continue;
            }
        }

        for (int i = 0; i < selected100; i++)
        {
            if (!Has100(trump))
            {
                selected100--;
                i--;
                continue;
            }
        }

        for (int i = 0; i < selected50; i++)
        {
            if (!Has50())
            {
                selected50--;
                i--;
                continue;
            }
        }

        for (int i = 0; i < selectedSira; i++)
        {
            if (!HasSira())
            {
                selectedSira--;
                i--;
                continue;
            }
        }

        // Sorts descending by Project.CompareTo, then keeps at most the two strongest.
        projects.Sort((a, b) => b.CompareTo(a));

        if (projects.Count > 2)
        {
            projects.RemoveRange(2, projects.Count - 2);
        }
    }

    /// <summary>
    /// Slides a three-card window over start positions 0 to 5, so projectSortedCards needs at least
    /// eight cards or GetRange throws. The first same-colour consecutive run not used by another
    /// project is recorded.
    /// </summary>
    public bool HasSira()
    {
        List<CardModel> projectCards = new List<CardModel>();
        Project project = new Project(ProjectType.Sira, projectCards);

        // First loop over all consecutive threes
        for (int i = 0; i < 6; i++)
        {
            List<CardModel> testCards = projectSortedCards.GetRange(i, 3);
            if (CardsAreSameColor(testCards) && CardsAreConsecutive(testCards) && (!CardsAlreadyInAnotherProject(testCards)))
            {
                projectCards.AddRange(testCards);
                projects.Add(project);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same as HasSira with four-card windows at starts 0 to 4, again needing eight sorted cards.
    /// </summary>
    public bool Has50()
    {
        List<CardModel> projectCards = new List<CardModel>();
        Project project = new Project(ProjectType.Fifty, projectCards);

        // First loop over all consecutive fours
        for (int i = 0; i < 5; i++)
        {
            List<CardModel> testCards = projectSortedCards.GetRange(i, 4);
            if (CardsAreSameColor(testCards) && CardsAreConsecutive(testCards) && (!CardsAlreadyInAnotherProject(testCards)))
            {
                projectCards.AddRange(testCards);
                projects.Add(project);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds every card of the given value in hand order; a result of exactly four means all four
    /// suits of that value are held.
    /// </summary>
    private void AddSimilarCardsToList(CardValue value, ref List<CardModel> list)
    {
        foreach (var card in cards)
        {
            if (card.value == value)
            {
                list.Add(card);
            }
        }
    }

    /// <summary>
    /// Tried in order: a five-card same-colour run, then four aces only when a trump colour exists,
    /// then four of each value from KING down to JACK in enum order, then four tens. Each candidate
    /// must avoid cards already in a project, and the first match is recorded.
    /// </summary>
    private bool Has100(CardColor trump)
    {
        List<CardModel> projectCards = new List<CardModel>();
        Project project = new Project(ProjectType.Hundred, projectCards);
        
        // First loop over all consecutive fives
        for (int i = 0; i < 4; i++)
        {
            Debug.Log("count " + projectSortedCards.Count);
            List<CardModel> testCards = projectSortedCards.GetRange(i, 5);
            if (CardsAreSameColor(testCards) && CardsAreConsecutive(testCards) && (!CardsAlreadyInAnotherProject(testCards)))
            {
                projectCards.AddRange(testCards);
                projects.Add(project);
                return true;
            }
        }

        // Third loop over four A's
        if (trump != CardColor.NONE)
            AddSimilarCardsToList(CardValue.ACE, ref projectCards);
        if (projectCards.Count == 4 && !CardsAlreadyInAnotherProject(projectCards))
        {
            projects.Add(project);
            return true;
        }
        // Clearing is needed because AddSimilarCardsToList appends, and the next value must start
        // from an empty list.
        projectCards.Clear();

        // Fourth loop over four K,Q,J
        for (CardValue val = CardValue.KING; val >= CardValue.JACK; val--)
        {
            AddSimilarCardsToList(val, ref projectCards);
            if (projectCards.Count == 4 && !CardsAlreadyInAnotherProject(projectCards))
            {
                projects.Add(project);
                return true;
            }
            projectCards.Clear();
        }

        // Finally loop over 10's, a Hundred in Sun as in Hokm
        AddSimilarCardsToList(CardValue.TEN, ref projectCards);
        if (projectCards.Count == 4 && !CardsAlreadyInAnotherProject(projectCards))
        {
            projects.Add(project);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only a no-trump game, where trump is NONE, scores four aces as 400; in a trump game they
    /// fall to Has100 instead.
    /// </summary>
    private bool Has400(CardColor trump)
    {
        if (trump != CardColor.NONE)
            return false;

        List<CardModel> projectCards = new List<CardModel>();
        Project project = new Project(ProjectType.Fourhundred, projectCards);
        AddSimilarCardsToList(CardValue.ACE, ref projectCards);
        if (projectCards.Count == 4)
        {
            projects.Add(project);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Difficulty 0 plays the easy strategy; every other value, including unknown ones, plays the
    /// extra-hard strategy.
    /// </summary>
    public int AiPlayCard(int difficulty)
    {
        float prob = UnityEngine.Random.Range(0f, 1f);
        switch (difficulty)
        {
            case 0:
                return AiPlayEasy();
            case 1:
                return AiPlayExtraHard();
            case 2:
                return AiPlayExtraHard();
            case 3:
                return AiPlayExtraHard();
            default:
                return AiPlayExtraHard();
        }
    }

    /// <summary>
    /// Leading: when doubleFactor is 3 or 5 and a non-trump card is held, plays the best card of
    /// the first non-trump colour in enum order; otherwise the best trump, else the best card
    /// overall. Following: best of the led colour, else best trump, else the weakest card.
    /// </summary>
    private int AiPlayEasy()
    {
        UnityEngine.Debug.Log("Play easy");
        CardColor trumpColor = model.TrumpColor;
        int index = 0;
        if (model.Table.Empty)
        {
            bool otherColorThanTrumpColorExists = containsOtherColorThan(model.trumpColor);
            if (otherColorThanTrumpColorExists)
            {
                if (GameNetworkController.networkInstance.doubleFactor == 3 || GameNetworkController.networkInstance.doubleFactor == 5)
                {
                    IList<int> indecies = GetMyBestCardsWithoutTrumpColorIndex(trumpColor);
                    return indecies[0];
                }
            }
            index = GetBestCardIndexWithColor(trumpColor, trumpColor);
            if (index == -1)
                index = GetMyBestCardIndex(trumpColor);
        }
        else
        {
            // Try to find the best matching color
            index = GetBestCardIndexWithColor(model.Table.AskedColor, trumpColor);
            if (index == -1)
            {
                index = GetBestCardIndexWithColor(trumpColor, trumpColor);
                if (index == -1)
                    index = GetMyWorstCardIndex(trumpColor);
            }
        }
        return index;
    }

    private int AiPlayMedium()
    {
        UnityEngine.Debug.Log("Play medium");
        CardColor trumpColor = model.TrumpColor;
        int index = 0;
        if (model.Table.Empty)
        {
            bool otherColorThanTrumpColorExists = containsOtherColorThan(model.trumpColor);
            if (otherColorThanTrumpColorExists)
            {
                if (GameNetworkController.networkInstance.doubleFactor == 3 || GameNetworkController.networkInstance.doubleFactor == 5)
                {
                    IList<int> indecies = GetMyBestCardsWithoutTrumpColorIndex(trumpColor);
                    return indecies[0];
                }
            }
            index = GetBestCardIndexWithColor(trumpColor, trumpColor);
            if (index == -1)
                index = GetMyBestCardIndex(trumpColor);
        }
        else
        {
            if (containsColor(model.Table.AskedColor))
            {
                index = GetBestCardIndexWithColor(model.Table.AskedColor, trumpColor);
                index = CompareMyTeamCardToCardsOnTheTable(index) ? index : GetWorstCardIndexWithColor(model.Table.AskedColor, trumpColor);
            }
            else
            {
                index = GetBestCardIndexWithColor(trumpColor, trumpColor);
                if (index == -1)
                    index = GetMyWorstCardIndex(trumpColor);
            }
        }
        return index;
    }

    private int AiPlayHard()
    {
        UnityEngine.Debug.Log("Play hard");
        CardColor trumpColor = model.TrumpColor;
        int index = 0;
        if (model.Table.Empty)
        {
            bool otherColorThanTrumpColorExists = containsOtherColorThan(model.trumpColor);
            if (!otherColorThanTrumpColorExists || (GameNetworkController.networkInstance.doubleFactor != 3 && GameNetworkController.networkInstance.doubleFactor != 5))
            {
                if (containsColor(trumpColor))
                {
                    index = GetBestCardIndexWithColor(trumpColor, trumpColor);
                    if (CompareMyCardToCardPile(index))
                        return index;
                }
            }
            IList<int> indecies = GetMyBestCardsWithoutTrumpColorIndex(trumpColor);
            foreach (int idx in indecies)
            {
                if (CompareMyCardToCardPile(idx))
                    return idx;
            }
            index = GetMyWorstCardIndexNonTrump(trumpColor);
        }
        else //First if he has asked color
        {
            if (containsColor(model.Table.AskedColor))
            {
                index = GetBestCardIndexWithColor(model.Table.AskedColor, trumpColor);
                if (CompareMyTeamCardToCardsOnTheTable(index))
                {
                    if (!NonTeamMatesPlayedThisTrick())
                    {
                        if (!CheckIfMyTeamMatePlayedHisBestCard())
                        {
                            if (!CompareMyCardToCardPile(index))
                                index = GetWorstCardIndexWithColor(model.Table.AskedColor, trumpColor);
                        }
                    }
                }
                else
                    index = GetWorstCardIndexWithColor(model.Table.AskedColor, trumpColor);
            }
            else // torp it!
            {
                if (NonTeamMatesPlayedThisTrick() && CheckIfMyTeamMatePlayedHisBestCard())
                {
                    index = GetMyBestCardWithOutTrump(trumpColor);
                    if (index != -1)
                        return index;
                }
                if (containsColor(trumpColor))
                {
                    index = GetBestCardIndexWithColor(trumpColor, trumpColor);
                    if (CompareMyTeamCardToCardsOnTheTable(index))
                        return index;
                }
                index = GetMyWorstCardIndex(trumpColor);
            }
        }
        //Finally play the card
        return index;
    }

    /// <summary>
    /// Leading: unless doubleFactor 3 or 5 forces a non-trump lead, tries the best trump if the
    /// team can't be beaten with it; then each colour's best non-trump card under the same test;
    /// else the weakest non-trump. Following: if my best led card beats the opponents, it is played
    /// when the trick is safe or certain, else the weakest of that colour. Without the led colour
    /// it either discards the best non-trump onto a sure team win, trumps with the best trump if
    /// that wins, or plays the weakest card.
    /// </summary>
    private int AiPlayExtraHard()
    {
        UnityEngine.Debug.Log("Play extra hard #################################################################################################################################################################");
        CardColor trumpColor = model.TrumpColor;
        int index = 0;
        if (model.Table.Empty)
        {
            bool otherColorThanTrumpColorExists = containsOtherColorThan(model.trumpColor);
            if (!otherColorThanTrumpColorExists || (GameNetworkController.networkInstance.doubleFactor != 3 && GameNetworkController.networkInstance.doubleFactor != 5))
            {
                if (containsColor(trumpColor))
                {
                    index = GetBestCardIndexWithColor(trumpColor, trumpColor);
                    if (CompareMyCardToCardPileAndNonTeamMateHand(index))
                        return index;
                }
            }
            IList<int> indecies = GetMyBestCardsWithoutTrumpColorIndex(trumpColor);
            foreach (int idx in indecies)
            {
                if (CompareMyCardToCardPileAndNonTeamMateHand(idx))
                    return idx;
            }
            index = GetMyWorstCardIndexNonTrump(trumpColor);
        }
        else //First if he has asked color
        {
            if (containsColor(model.Table.AskedColor))
            {
                index = GetBestCardIndexWithColor(model.Table.AskedColor, trumpColor);
                if (CompareMyCardToCardsOnTheTable(index))
                {
                    // When trump is led and the team mate already holds the trick with the top
                    // remaining card, my strong trump is saved and the weakest one played.
                    if (model.Table.AskedColor == trumpColor)
                    {
                        if (CheckIfMyTeamMatePlayedHisBestCard())
                            return GetWorstCardIndexWithColor(model.Table.AskedColor, trumpColor);
                    }
                    if (NonTeamMatesPlayedThisTrick() || CheckIfMyTeamMatePlayedHisBestCard() || CompareMyCardToCardPileAndNonTeamMateHand(index))
                        return index;
                    index = GetWorstCardIndexWithColor(model.Table.AskedColor, trumpColor);
                }
                else
                    index = GetWorstCardIndexWithColor(model.Table.AskedColor, trumpColor);
            }
            else // torp it!
            {
                // Both opponents have played and the team mate's card can't be beaten, so a high
                // non-trump card adds points to a trick the team keeps instead of spending a
                // trump.
                if (NonTeamMatesPlayedThisTrick() && CheckIfMyTeamMatePlayedHisBestCard())
                {
                    index = GetMyBestCardWithOutTrump(trumpColor);
                    if (index != -1)
                        return index;
                }
                if (containsColor(trumpColor))
                {
                    index = GetBestCardIndexWithColor(trumpColor, trumpColor);
                    if (CompareMyTeamCardToCardsOnTheTable(index))
                        return index;
                }
                index = GetMyWorstCardIndex(trumpColor);
            }
        }
        //Finally play the card
        return index;
    }

    /// <summary>
    /// Accepts the bid card's colour as trump when any test holds: at least three cards of that
    /// colour; all hand points plus the bid card's points over 45; bid card points plus points in
    /// that colour at least 20 together with an ace of another colour; or points in that colour
    /// alone over 34. Since &amp;&amp; binds tighter than ||, the ace is needed only in the third
    /// test.
    /// </summary>
    public bool AiTakeCard()
    {
        if (GetColorCount(model.bidCard.color) >= 3 ||
            GetCardsSum(model.bidCard.color) + model.bidCard.getPoints(model.bidCard.color) > 45 ||
            (model.bidCard.getPoints(model.bidCard.color) + GetColorSum(model.bidCard.color, model.bidCard.color) >= 20 && HasNormalAce(model.bidCard.color) || GetColorSum(model.bidCard.color, model.bidCard.color) > 34))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Casts 0 to 3 to CardColor, so the four suits are taken to be the first four enum values.
    /// Bids Sun for a suit of four or more cards including its ace, for two aces, or for one ace
    /// with three tens.
    /// </summary>
    public bool AiTakeSun()
    {
        for (int i = 0; i < 4; i++)
        {
            CardColor col = (CardColor)i;
            if (GetColorCount(col) >= 4 && ColorHasAce(col))
            {
                return true;
            }
        }

        if (GetAceCount() >= 2 || (GetAceCount() >= 1 && Get10Count() >= 3))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first colour in enum order other than the bid card's that passes tests like
    /// AiTakeCard with that colour as trump; here the bid card being an ace can stand in for
    /// holding an ace of another colour. Returns NONE when no colour qualifies.
    /// </summary>
    public CardColor AiTakeColor()
    {
        for (int i = 0; i < 4; i++)
        {
            CardColor col = (CardColor)i;
            if (model.bidCard.color != col &&
                (GetColorCount(col) >= 3 ||
                 GetCardsSum(col) + model.bidCard.getPoints(col) > 45 ||
                 ((GetColorSum(col, col) >= 20 && (HasNormalAce(col) || model.bidCard.value == CardValue.ACE) || GetColorSum(col, col) > 34))))
            {
                return col;
            }
        }
        return CardColor.NONE;
    }

    private int GetColorCount(CardColor col)
    {
        int count = 0;
        for (int i = 0; i < cards.Count; i++)
        {
            CardModel card = cards[i];
            if (card.color == col)
                count++;
        }
        return count;
    }

    private int GetAceCount()
    {
        int count = 0;
        for (int i = 0; i < cards.Count; i++)
        {
            CardModel card = cards[i];
            if (card.value == CardValue.ACE)
                count++;
        }
        return count;
    }

    private int Get10Count()
    {
        int count = 0;
        for (int i = 0; i < cards.Count; i++)
        {
            CardModel card = cards[i];
            if (card.value == CardValue.TEN)
                count++;
        }
        return count;
    }

    private bool ColorHasAce(CardColor col)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            CardModel card = cards[i];
            if (card.color == col && card.value == CardValue.ACE)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Sums points of every card as valued with the given trump, whatever its colour.
    /// </summary>
    private int GetCardsSum(CardColor trump)
    {
        int sum = 0;
        for (int i = 0; i < cards.Count; i++)
        {
            CardModel card = cards[i];
            sum += card.getPoints(trump);
        }
        return sum;
    }

    /// <summary>
    /// Like GetCardsSum but only counts cards of color; points still use trump for valuation.
    /// </summary>
    private int GetColorSum(CardColor trump, CardColor color)
    {
        int sum = 0;
        for (int i = 0; i < cards.Count; i++)
        {
            CardModel card = cards[i];
            if (card.color == color)
                sum += card.getPoints(trump);
        }
        return sum;
    }

    /// <summary>
    /// An ace of any colour except trump counts.
    /// </summary>
    private bool HasNormalAce(CardColor trump)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            CardModel card = cards[i];
            if (card.color != trump && card.value == CardValue.ACE)
                return true;
        }
        return false;
    }
}
