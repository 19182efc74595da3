/*
 * Two isolated end-to-end tests drive the program through Play's scripted steps. The first plays
 * an online match at the first level's stake with bots filling the seats, then checks the coin
 * change in the money manager, on the end screen and on the server. The second deals a fixed hand
 * in the table game and checks the cards in the scene, the queued message and the match stopwatch.
 * Each Fact resets the world with Isolated.NewWorld before Isolated.Run executes its body.
 */
using System.Linq;
using Assets.Scripts.GamePlayObjects.Containers;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>An online game at a stake, and the other table game's mechanics.</summary>
    public class GameTests
    {
        [Fact]
        public void An_online_game_at_a_stake_is_played_with_bots_and_its_end_is_reported_to_the_server()
        {
            Isolated.NewWorld();
            Isolated.Run(OnlineGame);
        }

        static void OnlineGame()
        {
            var play = new Play();
            play.Run("click UI Root/Language Menu/Arabic");
            int before = GlobalGameObject.game.moneyManager.Money;
            play.Run("click UI Root/Main Menu/Play Online", "click UI Root/Level Menu/Scroll View/Level_0", "wait 2");
            // Two seconds after the level is picked the game must not count as hosted, and tapping
            // Rounds must then only raise the not-started message.
            Assert.False(GameNetworkController.networkInstance.gameHosted);
            play.Run("click UI Root/GameNGUI/Rounds");
            play.Says("Game hasn't started yet");
            play.Run("wait 6");
            Assert.Equal("GameScene", Engine.SceneName);
            Assert.True(GlobalGameObject.game.networkGame);
            // Seats held by IDs of zero or less count as bots here; exactly three of them must be
            // present once the scene has loaded.
            Assert.True(GameNetworkController.networkInstance.model.Players.Count(p => p.ID <= 0) == 3, "bots take the empty seats");

            play.PlayToTheEnd();
            play.Run("wait 2");
            bool won = play.Shown("WinScreen");
            Assert.True(won || play.Shown("LossScreen"));
            // The expected change is signed: plus the reward on a win, minus the bid on a loss.
            // The end screen shows only its size, hence the Math.Abs below.
            int change = won ? GameConstants.levels[0].reward : -GameConstants.levels[0].bid;
            Assert.Equal(before + change, GlobalGameObject.game.moneyManager.Money);
            Assert.Contains("" + System.Math.Abs(change), play.Text((won ? "WinScreen" : "LossScreen") + "/MoneyBox/money"));

            // The server kept the result: a restart of the account reads the same coins.
            int coins = -1;
            // The callback sets coins only when the response arrives; the one-second wait lets it
            // run, and the -1 it starts with could never pass the check.
            GlobalGameObject.game.api.GetUserProfile(KiiCorp.Cloud.Storage.KiiUser.CurrentUser.ID, r => coins = r.user.money);
            play.Run("wait 1");
            Assert.Equal(before + change, coins);
        }

        [Fact]
        public void A_match_of_the_other_table_game_deals_the_hand_and_ends_when_the_status_says_so()
        {
            Isolated.NewWorld();
            Isolated.Run(TableGame);
        }

        static void TableGame()
        {
            var play = new Play();
            play.Run("click UI Root/Language Menu/Arabic");
            play.StartBotGame();
            // The set step fixes the hand to two card codes before Start, so the sorted codes of
            // every Card in the scene must be exactly those two.
            play.Run("set UI Root/Table Game/Hand 11C,7H", "click UI Root/Table Game/Start");

            LocalPlayer local = GlobalGameObject.game.localPlayer;
            Assert.Equal(GameStatus.Play, local.gameStatus);
            string[] codes = Engine.Roots().Select(r => r.GetComponent<Card>()).Where(c => c != null && c.code != null).Select(c => c.code).OrderBy(c => c).ToArray();
            Assert.Equal(new[] { "11C", "7H" }, codes);
            // Exactly one BatanethMessage addressed to the local player must be in the message
            // list after the deal.
            Assert.Single(GlobalGameObject.game.PlayerMessageList.OfType<BatanethMessage>(), m => m.Player == local);

            MatchStopwatch stopwatch = play.Get<MatchStopwatch>("Table Game/Match");
            Assert.True(stopwatch.active);
            play.Run("click UI Root/Table Game/Poker");
            Assert.False(stopwatch.active);
            // Once Poker has stopped the stopwatch, its elapsed time must stay unchanged through a
            // one-second wait.
            float stopped = stopwatch.Elapsed;
            play.Run("wait 1");
            Assert.Equal(stopped, stopwatch.Elapsed);
        }
    }
}
