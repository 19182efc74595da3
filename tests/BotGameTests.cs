/*
 * Plays a full game against the first bot in a fresh, isolated world. It then checks that the end
 * screen agrees with the model's two team scores and with the list of defeated bots.
 */
using Xunit;

namespace Tests
{
    /// <summary>A game against the computer.</summary>
    public class BotGameTests
    {
        [Fact]
        public void A_game_against_a_bot_is_played_to_its_end_screen()
        {
            Isolated.NewWorld();
            Isolated.Run(WholeGame);
        }

        static void WholeGame()
        {
            var play = new Play();
            play.Run("click UI Root/Language Menu/Arabic");
            play.StartBotGame();
            // The East seat's level label must equal the level that a fresh experience manager
            // derives from a total of 10000 experience.
            Assert.Equal("" + new GameExperienceManager(10000).Level, play.Text("GameNGUI/Players/Player East/LevelContainer/Level"));   // Eggsboto's 10000 exp
            play.PlayToTheEnd();

            GameModel model = GameNetworkController.networkInstance.model;
            Team ours = model.getTeam(model.Players[0]);
            bool won = play.Shown("WinScreen");
            Assert.True(won || play.Shown("LossScreen"));
            Assert.True(System.Math.Max(model.FirstTeam.Score.Value, model.SecondTeam.Score.Value) >= 152);
            // A win must mean a strictly higher score for our team. A tied score makes the
            // comparison false, so a tie has to be shown as a loss.
            Assert.Equal(won, model.getOppositeTeam(ours).Score < ours.Score);
            // Bot 0 must be in DefeatedBots exactly when the game was won.
            Assert.Equal(won, GlobalGameObject.game.aIManager.DefeatedBots.Contains(0));
        }
    }
}
