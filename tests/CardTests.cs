using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Cards written as codes: a suit (H S D C) and a rank (7 8 9 10 J Q K A); "H*" is a whole suit.</summary>
    static class Deal
    {
        const string Suits = "HSDC";
        static readonly string[] Ranks = { "7", "8", "9", "10", "J", "Q", "K", "A" };

        public static CardModel Card(string code) =>
            new CardModel((CardColor)Suits.IndexOf(code[0]), (CardValue)Array.IndexOf(Ranks, code.Substring(1)), null);

        public static List<CardModel> Cards(string codes) => codes.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .SelectMany(c => c[1] == '*' ? Ranks.Select(r => Card(c[0] + r)) : new[] { Card(c) }).ToList();

        public static string Describe(IEnumerable<Project> projects) => string.Join(" | ", projects.Select(p =>
            p.type + " " + string.Join(" ", p.projectCards.Select(c => Suits[(int)c.color] + Ranks[(int)c.value]))));

        /// <summary>A hand of the given cards in a new game.</summary>
        public static CardHand Hand(string codes, string bidCard = null)
        {
            var model = new GameModel();
            if (bidCard != null) model.BidCard = Card(bidCard);
            CardHand hand = model.Players[0].hand;
            foreach (CardModel card in Cards(codes)) hand.addCard(card);
            return hand;
        }
    }

    /// <summary>Card ranking and points, the trick winner, and the projects a hand holds.</summary>
    public class CardTests
    {
        [Fact]
        public void Cards_rank_and_score_in_Sun_order_and_in_trump_order()
        {
            Ranked("H7 H8 H9 HJ HQ HK H10 HA", CardColor.NONE, 0, 0, 0, 2, 3, 4, 10, 11);
            Ranked("H7 H8 HQ HK H10 HA H9 HJ", CardColor.HEART, 0, 0, 3, 4, 10, 11, 14, 20);
            Assert.True(Deal.Card("S7").compareTo(Deal.Card("HA"), CardColor.SPADE) > 0, "the lowest trump beats an ace");
        }

        /// <summary>The cards, weakest first, each beating the one before, with their points.</summary>
        static void Ranked(string weakestFirst, CardColor trump, params int[] points)
        {
            List<CardModel> cards = Deal.Cards(weakestFirst);
            Assert.Equal(points, cards.Select(c => c.getPoints(trump)));
            for (int i = 1; i < cards.Count; i++)
            {
                Assert.True(cards[i].compareTo(cards[i - 1], trump) > 0, cards[i] + " over " + cards[i - 1]);
                Assert.True(cards[i - 1].compareTo(cards[i], trump) < 0, cards[i - 1] + " under " + cards[i]);
            }
        }

        [Fact]
        public void A_trick_goes_to_the_best_card_of_the_asked_colour_unless_trumped()
        {
            Assert.Equal(1, Winner(CardColor.NONE, "H10 HA SA HK"));     // Sun: an ace of another colour cannot win
            Assert.Equal(2, Winner(CardColor.DIAMOND, "S9 SJ S10 HA"));  // no trump played: the asked colour, Sun order
            Assert.Equal(3, Winner(CardColor.SPADE, "HA S7 HK S9"));     // trumped, then over-trumped
            Assert.Equal(2, Winner(CardColor.HEART, "H9 HA HJ H10"));    // trump led: the jack over the nine

            // A seat that has not played (null) loses to any card, even one that cannot take the trick.
            CardComparator trick = CardComparator.instance(CardColor.HEART, CardColor.SPADE);
            CardModel offColour = Deal.Card("D7");
            Assert.True(trick.Compare(offColour, null) > 0);
            Assert.True(trick.Compare(null, offColour) < 0);
            Assert.Equal(0, trick.Compare(null, null));
        }

        /// <summary>The seat (0 leads) whose card takes the trick.</summary>
        static int Winner(CardColor trump, string played)
        {
            var model = new GameModel { TrumpColor = trump };
            List<CardModel> cards = Deal.Cards(played);
            for (int i = 0; i < cards.Count; i++) model.Table.add(model.Players[i], cards[i]);
            return Array.IndexOf(model.Players, new RefereeEngine(model).RoundWinnerPlayer);
        }

        [Fact]
        public void Projects_are_found_by_sequence_and_by_four_of_a_kind_and_share_no_card()
        {
            Assert.Equal("Sira H7 H8 H9", Projects("H7 H8 H9 SJ DQ CK CA D7", CardColor.SPADE));
            Assert.Equal("Fifty H7 H8 H9 H10", Projects("H7 H8 H9 H10 SJ DQ CK CA", CardColor.SPADE));
            Assert.Equal("Hundred S9 S10 SJ SQ SK", Projects("S9 S10 SJ SQ SK H7 D8 CA", CardColor.NONE));
            // Four kings make a Hundred; the Sira Q K A of hearts would reuse the king of hearts.
            Assert.Equal("Hundred HK SK DK CK", Projects("HK SK DK CK HQ HA S7 D8", CardColor.NONE));
            Assert.Equal("Hundred H10 S10 D10 C10", Projects("H10 S10 D10 C10 H7 S8 D9 CJ", CardColor.NONE));
            // Four aces: Four hundred in Sun only, a Hundred in Hokm.
            Assert.Equal("Fourhundred HA SA DA CA", Projects("HA SA DA CA H7 S8 D9 C10", CardColor.NONE));
            Assert.Equal("Hundred HA SA DA CA", Projects("HA SA DA CA H7 S8 D9 C10", CardColor.DIAMOND));
        }

        [Fact]
        public void A_hand_keeps_its_best_projects_first_and_declares_no_more_than_it_holds()
        {
            Assert.Equal("Sira SQ SK SA | Sira H7 H8 H9", Projects("H7 H8 H9 SQ SK SA D7 C8", CardColor.CLUB));

            // The player asks for one Sira and one Fifty: one Sira is declared, the Fifty drops to none.
            CardHand hand = Deal.Hand("H7 H8 H9 SQ SK SA D7 C8");
            hand.selectedSira = hand.selected50 = 1;
            hand.SetupProjects(CardColor.CLUB);
            Assert.Equal("Sira H7 H8 H9", Deal.Describe(hand.projects));
            Assert.Equal((1, 0), (hand.selectedSira, hand.selected50));
        }

        /// <summary>The projects of an 8-card hand when asked for all of them, as a bot asks.</summary>
        static string Projects(string cards, CardColor trump)
        {
            CardHand hand = Deal.Hand(cards);
            hand.selectedSira = hand.selected50 = hand.selected100 = 2;
            hand.selected400 = 1;
            hand.SetupProjects(trump);
            return Deal.Describe(hand.projects);
        }

        [Fact]
        public void The_better_project_is_of_the_higher_kind_then_has_the_higher_top_card()
        {
            Project[] weakestFirst =
            {
                P(ProjectType.Sira, "H8 H9 H10"), P(ProjectType.Sira, "SJ SQ SK"), P(ProjectType.Fifty, "D7 D8 D9 D10"),
                P(ProjectType.Hundred, "C7 C8 C9 C10 CJ"), P(ProjectType.Hundred, "HK SK DK CK"), P(ProjectType.Fourhundred, "HA SA DA CA"),
            };
            for (int i = 1; i < weakestFirst.Length; i++)
            {
                Assert.True(weakestFirst[i].CompareTo(weakestFirst[i - 1]) > 0, "project " + i);
                Assert.True(weakestFirst[i - 1].CompareTo(weakestFirst[i]) < 0, "project " + i);
            }
            Assert.Equal(0, P(ProjectType.Sira, "HJ HQ HK").CompareTo(weakestFirst[1]));
            Assert.Equal(new[] { 20, 20, 50, 100, 100, 400 }, weakestFirst.Select(p => p.GetScore()));
        }

        static Project P(ProjectType type, string cards) => new Project(type, Deal.Cards(cards));
    }
}
