using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The bots' bidding, and the play of a game against bots as the host runs it.</summary>
    public class PlayTests
    {
        [Fact]
        public void A_bot_takes_the_bid_card_with_three_of_its_colour_45_points_or_20_in_it_with_an_ace_outside()
        {
            Assert.True(Deal.Hand("H7 H8 HQ S7 D8", "HK").AiTakeCard());
            Assert.True(Deal.Hand("H9 S10 D10 C10 CK", "H7").AiTakeCard());   // 48 points, the hearts as trump
            Assert.False(Deal.Hand("H9 S10 D10 CQ CK", "H7").AiTakeCard());  // 41
            Assert.True(Deal.Hand("HJ H7 SA D7 C8", "H8").AiTakeCard());
            Assert.False(Deal.Hand("HJ H7 S7 D7 C8", "H8").AiTakeCard());
        }

        [Fact]
        public void A_bot_bids_Sun_with_four_of_a_colour_and_its_ace_two_aces_or_an_ace_and_three_tens()
        {
            Assert.True(Deal.Hand("HA H7 H8 H9 S7").AiTakeSun());
            Assert.False(Deal.Hand("H7 H8 H9 H10 SA").AiTakeSun());
            Assert.True(Deal.Hand("HA SA D7 D8 C7").AiTakeSun());
            Assert.True(Deal.Hand("HA S10 D10 C10 C7").AiTakeSun());
            Assert.False(Deal.Hand("HA S10 D10 C7 C8").AiTakeSun());
        }

        [Fact]
        public void A_bot_names_in_the_second_round_a_strong_colour_other_than_the_bid_cards()
        {
            Assert.Equal(CardColor.NONE, Deal.Hand("H7 H8 H9 S7 S8", "HK").AiTakeColor());
            Assert.Equal(CardColor.SPADE, Deal.Hand("S7 S8 S9 D7 D8", "HK").AiTakeColor());
            // 20 points in spades: the bid card, if an ace, is the ace outside that the taker will hold.
            Assert.Equal(CardColor.SPADE, Deal.Hand("SJ S7 D7 D8 C7", "HA").AiTakeColor());
            Assert.Equal(CardColor.NONE, Deal.Hand("SJ S7 D7 D8 C7", "HK").AiTakeColor());
        }

        [Fact]
        public void A_bot_that_cannot_follow_throws_its_best_other_card_on_a_trick_its_partner_holds_for_sure()
        {
            var model = new GameModel();
            model.TrumpColor = CardColor.HEART;
            model.Table.Pile.DecideTrumpColor(CardColor.HEART);
            Player[] p = model.Players;
            model.Table.add(p[0], Deal.Card("S7"));
            model.Table.add(p[1], Deal.Card("SA"));   // the bot's partner: no unseen spade beats it
            model.Table.add(p[2], Deal.Card("S8"));
            model.CurrentPlayer = p[3];
            foreach (CardModel card in Deal.Cards("DK C10 D7")) p[3].hand.addCard(card);
            Assert.Equal("[TEN CLUB]", p[3].hand.getCard(p[3].hand.AiPlayCard(3)).ToString());
        }

        [Fact]
        public void The_local_player_may_play_only_the_asked_colour_when_holding_it_else_any_card()
        {
            Isolated.NewWorld();
            Isolated.Run(LegalCards);
        }

        static void LegalCards()
        {
            Play play = StartGame();
            bool followed = false, free = false;
            Drive(play, () => followed && free, hand =>
            {
                Player me = hand.player;
                List<GameObject> legal = hand.cardObjects.Where((c, i) => Legal(hand, i)).ToList();
                List<GameObject> illegal = hand.cardObjects.Except(legal).ToList();
                Assert.All(legal, c => Assert.Equal(1f, c.GetComponentInChildren<UISprite>().alpha));
                Assert.All(illegal, c => Assert.True(c.GetComponentInChildren<UISprite>().alpha < 1, "dimmed"));

                int size = me.Hand.Size;
                if (illegal.Count > 0)
                {
                    Tap(play, illegal[0]);
                    Assert.Equal(size, me.Hand.Size);
                    followed = true;
                }
                else if (!hand.model.Table.Empty) free = true;
                Tap(play, legal[legal.Count - 1]);
                Assert.Equal(size - 1, me.Hand.Size);
            });
        }

        [Fact]
        public void A_bots_first_card_reaches_the_table_once_after_its_projects_are_chosen_from_eight_cards()
        {
            Isolated.NewWorld();
            Isolated.Run(BotsFirstCards);
        }

        /// <summary>
        /// A bot's first card is put on the table by PlayerPlayedThisCard, which sends PlayerSelectedProjects and
        /// returns; that call, on a later frame, chooses the projects from the eight cards and only then plays the
        /// card. Checked each frame over the first tricks of rounds until a bot had a project (at most five).
        /// </summary>
        static void BotsFirstCards()
        {
            Play play = StartGame();
            GameModel model = GameNetworkController.networkInstance.model;
            var referee = new RefereeEngine(model);
            var expected = new Dictionary<Player, string>();
            int rounds = 0;
            bool botProject = false;
            Drive(play, () =>
            {
                if (GameNetworkController.networkInstance.gamePlaying && expected.Count == 0 && model.Players.All(p => p.Hand.Size == 8))
                    foreach (Player bot in model.Players.Where(p => p.ID < 0))
                    {
                        CardHand copy = Deal.Hand("");
                        foreach (CardModel card in bot.Hand.Cards) copy.addCard(card);
                        copy.selectedSira = copy.selected50 = copy.selected100 = 2;
                        copy.selected400 = 1;
                        copy.SetupProjects(model.TrumpColor);
                        expected[bot] = Deal.Describe(copy.projects);
                    }
                foreach (Player bot in expected.Keys.Where(p => model.Table.getCard(p) != null))
                {
                    Assert.Equal(7, bot.Hand.Size);
                    Assert.Equal(expected[bot], Deal.Describe(bot.hand.projects));
                }
                if (expected.Count > 0 && model.Table.Complete())
                {
                    Assert.All(model.Players, p => Assert.Equal((true, 7), (model.Table.getCard(p) != null, p.Hand.Size)));
                    botProject = expected.Values.Any(p => p != "");
                    expected.Clear();
                    rounds++;
                }
                return botProject || rounds == 5 || referee.GameWinner != null;
            }, hand => Engine.Send(hand.cardObjects.Where((c, i) => Legal(hand, i)).First(), "OnClick"));   // a tap, no frame run
        }

        /// <summary>Whether the local player may play the card at index i: the asked colour when holding it, else any.</summary>
        static bool Legal(PlayerHandCards hand, int i)
        {
            CardColor asked = hand.model.Table.AskedColor;
            return !hand.player.Hand.containsColor(asked) || hand.player.Hand.getCard(i).color == asked;
        }

        static Play StartGame()
        {
            var play = new Play();
            play.Run("click UI Root/Language Menu/Arabic");
            play.StartBotGame();
            return play;
        }

        static void Tap(Play play, GameObject card) => play.Run("click UI Root/GameNGUI/Hands/South/" + card.name);

        /// <summary>
        /// Runs the game a frame at a time until done() holds: takes the bid card when offered and passes the rest
        /// of the bidding and doubling; once the local player has had the turn for a second, calls turn(), which
        /// must play a card.
        /// </summary>
        static void Drive(Play play, Func<bool> done, Action<PlayerHandCards> turn)
        {
            GameNetworkController controller = GameNetworkController.networkInstance;
            var mine = (PlayerHandCards)controller.pcCards.Values.First(h => h is PlayerHandCards);
            int waited = 0;
            for (int frame = 0; frame < 30 * 900 && !done(); frame++)
            {
                if (play.Find("GameNGUI/TakeBidCard") != null) play.Run("click UI Root/GameNGUI/TakeBidCard/Take");
                else if (play.Find("GameNGUI/TakeBidColor") != null) play.Run("click UI Root/GameNGUI/TakeBidColor/Pass");
                else if (play.Find("GameNGUI/TakeBidSuns") != null) play.Run("click UI Root/GameNGUI/TakeBidSuns/Pass");
                else if (play.Find("GameNGUI/TakeBidDouble") != null) play.Run("click UI Root/GameNGUI/TakeBidDouble/Pass");
                bool myTurn = controller.gamePlaying && controller.model.CurrentPlayer == mine.player
                    && !controller.model.Table.Complete() && mine.player.Hand.Size > 0;
                waited = myTurn ? waited + 1 : 0;
                if (waited > 30)
                {
                    turn(mine);
                    waited = 0;
                }
                else Engine.Step();
            }
            Assert.True(done(), "the game reached the case");
            Assert.Empty(Engine.Errors);
        }
    }
}
