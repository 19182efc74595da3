using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The referee's round scoring and the game's end. A round is set up in a game model of its own; the
    /// doubling factor is read from the controller of a game against a bot, loaded through the host.
    /// </summary>
    public class RefereeTests
    {
        [Fact]
        public void A_round_scores_the_contract_the_better_sides_projects_and_Baloot()
        {
            Isolated.NewWorld();
            Isolated.Run(RoundScoring);
        }

        static void RoundScoring()
        {
            StartGame();
            // Hokm: 75 card points and the last trick's 10 against 77: 85 rounds down to 8, the rest of 16 to the other side.
            Assert.Equal((RoundResult.WON_CONTRACT, 8, 8), Score(Round(CardColor.HEART), "H* SK SQ SJ CK").Points);
            // Sun: 68 against 62 make 14 and 12 of 26.
            Assert.Equal((RoundResult.WON_CONTRACT, 14, 12), Score(Round(CardColor.NONE), "H* SA S10 SK SQ S9 S8 S7").Points);
            // The taker's side level with the other (81 each, their 10 of the last trick counted) fails: all 16 to them.
            Assert.Equal((RoundResult.FAILED_CONTRACT, 0, 16), Score(Round(CardColor.HEART), "H* S10 SK SQ SJ", ground: false).Points);

            // Sun, failed against their Hundred: 26 and the Hundred's 20 to them; the king and queen make no Baloot in Sun.
            GameModel sun = Round(CardColor.NONE);
            Declare(sun, 1, ProjectType.Hundred, "C7 C8 C9 C10 CJ");
            Played(sun, 0, "HK HQ");
            Outcome failed = Score(sun, "H* S*");
            Assert.Equal((RoundResult.FAILED_CONTRACT, 0, 46), failed.Points);
            Assert.False(failed.UsBaloot);

            Outcome sira = Score(SiraRound(), "S* H*");
            Assert.Equal((RoundResult.WON_CONTRACT, 10 + 2, 6 + 2), sira.Points);
            Assert.Empty(sira.OurProjects);
            Assert.Equal("Sira DQ DK DA", Deal.Describe(sira.TheirProjects));
            Assert.True(sira.UsBaloot);
        }

        /// <summary>
        /// Hokm (spades): our Sira up to the nine loses to theirs up to the ace, and our equal Sira, seated after
        /// theirs, loses too; our third seat played the king and queen of trump (Baloot).
        /// </summary>
        static GameModel SiraRound()
        {
            GameModel model = Round(CardColor.SPADE);
            Declare(model, 0, ProjectType.Sira, "H7 H8 H9");
            Declare(model, 1, ProjectType.Sira, "DQ DK DA");
            Declare(model, 2, ProjectType.Sira, "CQ CK CA");
            Played(model, 2, "SK SQ");
            return model;
        }

        [Fact]
        public void Doubling_multiplies_all_but_Baloot_Gahwa_wins_the_game_and_152_ends_it()
        {
            Isolated.NewWorld();
            Isolated.Run(Doubling);
        }

        static void Doubling()
        {
            StartGame();
            GameNetworkController.networkInstance.doubleFactor = 4;   // tripled
            Assert.Equal((RoundResult.WON_CONTRACT, 10 * 3 + 2, 8 * 3), Score(SiraRound(), "S* H*").Points);

            // Gahwa: the side that makes the round reaches 152 at once, the other side gets nothing.
            GameNetworkController.networkInstance.doubleFactor = 6;
            GameModel gahwa = Round(CardColor.NONE);
            gahwa.FirstTeam.score = 40;
            gahwa.SecondTeam.score = 120;
            Assert.Equal((RoundResult.WON_CONTRACT, 112, 0), Score(gahwa, "H* S* D*").Points);
            Assert.Same(gahwa.FirstTeam, new RefereeEngine(gahwa).GameWinner);

            var end = new GameModel();
            var referee = new RefereeEngine(end);
            end.FirstTeam.score = 151;
            end.SecondTeam.score = 100;
            Assert.Null(referee.GameWinner);
            end.FirstTeam.score = 152;
            Assert.Same(end.FirstTeam, referee.GameWinner);
            end.SecondTeam.score = 160;
            Assert.Same(end.SecondTeam, referee.GameWinner);
        }

        [Fact]
        public void A_Sun_round_that_cannot_be_doubled_is_scored_once_after_a_doubled_round()
        {
            Isolated.NewWorld();
            Isolated.Run(SunAfterDouble);
        }

        static void SunAfterDouble()
        {
            Play play = StartGame();
            for (int t = 0; t < 120 && play.Find("GameNGUI/TakeBidCard") == null && play.Find("GameNGUI/TakeBidSuns") == null; t++)
                play.Run("wait 0.5");
            GameNetworkController.networkInstance.doubleFactor = 4;   // the round before was doubled
            play.Run("click UI Root/GameNGUI/" + (play.Find("GameNGUI/TakeBidCard") != null ? "TakeBidCard" : "TakeBidSuns") + "/Sun");
            // Both sides under 100: no doubling, so 68 against 62 make 14 and 12 of 26.
            Assert.Equal((RoundResult.WON_CONTRACT, 14, 12), Score(Round(CardColor.NONE), "H* SA S10 SK SQ S9 S8 S7").Points);
        }

        static Play StartGame()
        {
            var play = new Play();
            play.Run("click UI Root/Language Menu/Arabic");
            play.StartBotGame();
            GameNetworkController.networkInstance.doubleFactor = 2;
            return play;
        }

        static GameModel Round(CardColor trump)
        {
            var model = new GameModel { TrumpColor = trump };
            model.Table.Pile.DecideTrumpColor(trump);
            return model;
        }

        static void Declare(GameModel model, int seat, ProjectType type, string cards) =>
            model.Players[seat].hand.projects.Add(new Project(type, Deal.Cards(cards)));

        static void Played(GameModel model, int seat, string cards)
        {
            foreach (CardModel card in Deal.Cards(cards)) model.Table.Pile.cardPlayed(model.Players[seat], card);
        }

        record Outcome((RoundResult, int, int) Points, List<Project> OurProjects, List<Project> TheirProjects, bool UsBaloot);

        /// <summary>
        /// Scores the round for our side (seats 0 and 2, seat 0 the taker): we won the given cards, they the rest,
        /// and the last trick's 10 goes to us or to them.
        /// </summary>
        static Outcome Score(GameModel model, string ourCards, bool ground = true)
        {
            model.Players[0].IsTaker = true;
            List<CardModel> ours = Deal.Cards(ourCards);
            foreach (CardModel card in Deal.Cards("H* S* D* C*"))
            {
                bool our = ours.Any(c => c.color == card.color && c.value == card.value);
                (our ? model.FirstTeam : model.SecondTeam).CardStack.addAll(new[] { card });
            }
            RoundResult kind = new RefereeEngine(model).getResultAndUpdateScore(model.FirstTeam,
                ground ? model.FirstTeam : model.SecondTeam, out _, out _, out _, out _, out _, out _,
                out List<Project> ourProjects, out List<Project> theirProjects, out _, out bool usBaloot, out int us, out int them);
            return new Outcome((kind, us, them), ourProjects, theirProjects, usBaloot);
        }
    }
}
