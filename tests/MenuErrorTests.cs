/*
 * Drives the menus into their refusals and checks two things each time: the message shown, and
 * that the server's JSON file is unchanged. The first test covers a locked level and a failed coin
 * purchase, the second blank or zero inputs, and the third friend codes that are duplicate,
 * unknown or blocked. MenuSteps supplies the start, the message checks and the server reads.
 */
using ArabicSupport;
using I2.Loc;
using KiiCorp.Cloud.Storage;
using Xunit;

namespace Tests
{
    /// <summary>The menus' error paths: what they refuse, and that nothing changes on the server.</summary>
    public class MenuErrorTests
    {
        [Fact]
        public void A_locked_level_short_coins_and_an_unpaid_coin_purchase_are_refused()
        {
            Isolated.NewWorld();
            Isolated.Run(LevelsAndCoins);
        }

        static void LevelsAndCoins()
        {
            var play = MenuSteps.Start();
            // Level_1 is tapped twice. The expected text is the lock term formatted with level 1's
            // required level, then shaped by ArabicFixer the way the popup shows it.
            play.Run("click UI Root/Main Menu/Play Online", "click UI Root/Level Menu/Scroll View/Level_1", "click UI Root/Level Menu/Scroll View/Level_1");
            play.Says(ArabicFixer.Fix(string.Format(LocalizationManager.GetTermTranslation("Reach level {0} to unlock"), GameConstants.levels[1].requiredLevel)));
            // The refusal keeps the program in the menu scene.
            Assert.Equal("MenuScene", UnityEngine.Engine.SceneName);

            play.Run("click UI Root/Level Menu/Back", "click UI Root/Main Menu/Store", "click UI Root/Store Menu/Scroll View/CurrencyGrid/Coins 2/Buttons/Buy",
                "click UI Root/ConfirmationPopup(Clone)/Yes");
            // The purchase fails, so both the store's coin label and the server must still hold
            // the starting 1000 coins.
            play.Says("Error while processing purchase");
            Assert.Equal("1000", play.Text("Store Menu/Coins"));
            Assert.Equal(1000, MenuSteps.Me().Int("money"));

            // Spent on a pack, the coins are short of the first stake: the out-of-coins panel instead of the levels.
            play.Run("click UI Root/Store Menu/Tabs/Packs", "click UI Root/Store Menu/Scroll View/PacksGrid/2Free 1/Buttons/Free",
                "click UI Root/ConfirmationPopup(Clone)/Yes", "click UI Root/Store Menu/Back", "click UI Root/Main Menu/Play Online");
            Assert.True(play.Shown("Out Of Coins"));
            // The level menu must not exist at all, not merely be hidden.
            Assert.Null(play.Find("Level Menu"));
        }

        [Fact]
        public void A_blank_name_a_contact_form_without_subject_or_message_and_a_zero_gift_are_refused()
        {
            Isolated.NewWorld();
            Isolated.Run(BlankInputs);
        }

        static void BlankInputs()
        {
            var play = MenuSteps.Start();
            string name = GlobalGameObject.game.userName;
            // A call step opens the gift menu for the signed-in user's own ID, and the slider is
            // set to 0 so that Send meets the amount check.
            play.Run("call NGUISendGiftBehaviour.ShowSendGiftMenu " + KiiUser.CurrentUser.ID + " x 0", "set UI Root/Send Gift/Slider 0", "click UI Root/Send Gift/Send");
            play.Says("Invalid amount of coins");
            play.Run("click UI Root/Send Gift/Close");

            play.Run("click UI Root/Main Menu/Menu", "click UI Root/Main Menu/Circle/Profile", "click UI Root/Profile Menu/Edit Name",
                "set UI Root/Change Name/Name \"\"", "click UI Root/Change Name/OK");
            play.Says("Name can't be blank");
            // The blank name is refused, so the game's userName keeps the value read before the
            // change.
            Assert.Equal(name, GlobalGameObject.game.userName);

            string contact = "UI Root/Settings Menu/Pages/Contact/";
            play.Run("click UI Root/Profile Menu/Back", "click UI Root/Main Menu/Settings", "click UI Root/Settings Menu/Tabs/Contact",
                "set " + contact + "Message Slow", "click " + contact + "Send");
            play.Says("You must enter a subject");
            play.Run("set " + contact + "Subject Cards", "set " + contact + "Message \"\"", "click " + contact + "Send");
            play.Says("You must enter a message");

            // No contact entry may reach the server file, and the stored money and name must stay
            // unchanged.
            Assert.Equal(0, MenuSteps.ServerFile().GetProperty("contacts").GetArrayLength());
            Assert.Equal(1000, MenuSteps.Me().Int("money"));
            Assert.Equal(name, MenuSteps.Me().Str("name"));
        }

        [Fact]
        public void Friend_codes_already_added_not_found_and_blocked_are_refused()
        {
            // Three bodies are passed to AcrossDevices: one that only starts the program, one that
            // sends a request to the other user and turns on Block Friend Requests, and one that
            // checks the code errors.
            SocialTests.AcrossDevices(MenuSteps.StartOnly, RequestAndBlock, CodeErrors);
        }

        static void RequestAndBlock()
        {
            var play = MenuSteps.Start();
            SocialTests.AddOther(play);
            play.Run("click UI Root/MessagePopup(Clone)/OK", "click UI Root/Friends/Close", "click UI Root/Main Menu/Settings",
                "set UI Root/Settings Menu/Pages/Settings/Block Friend Requests on");
        }

        static void CodeErrors()
        {
            var play = MenuSteps.Start();
            string b = MenuSteps.Id(MenuSteps.Other());
            // The first add succeeds. Adding the same code again must be refused as a duplicate,
            // and a made-up code as user not found.
            SocialTests.AddOther(play);
            play.Says("Friend request sent");
            play.Run("click UI Root/Friends/Add Friend/Add");
            play.Says("Friend already added");
            play.Run("set UI Root/Friends/Add Friend/Code zzzzzz", "click UI Root/Friends/Add Friend/Add");
            play.Says("User not found");

            // RemoveFriend is called with an empty callback before the re-add. The re-add must
            // then give the block refusal, not the duplicate one.
            GlobalGameObject.game.api.RemoveFriend(b, r => { });
            play.Run("set UI Root/Friends/Add Friend/Code " + MenuSteps.Other().Str("shortCode"), "click UI Root/Friends/Add Friend/Add");
            play.Says("User Blocked Friend Requests");
            // Afterwards neither side holds the other: this user has no friend IDs, and the other
            // user has no pending requests.
            Assert.Empty(MenuSteps.Me().List("friendIds"));
            Assert.Empty(MenuSteps.Other().List("friendRequests"));
        }
    }
}
