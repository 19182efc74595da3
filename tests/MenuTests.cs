/*
 * Holds the shared helpers and the menu tests of one device. MenuSteps starts the program past its
 * first-run screens, words messages as the popup does, taps objects directly, and reads the
 * server's JSON file from the GAME_SERVER directory to check what reached the server. MenuTests
 * runs each scenario in a new isolated world, often as several Isolated.Run bodies in a row. Those
 * bodies rely on the PlayerPrefs and server file left by the previous one, so each later body acts
 * as a restart of the program on the same device.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Steps and looks that the menu and social tests share.</summary>
    static class MenuSteps
    {
        /// <summary>Starts the program: on a first run picks Arabic and closes the unique-id message.</summary>
        public static Play Start()
        {
            // Creating a Play starts the program. Each optional first-run screen is dismissed only
            // if it is present, so the same helper serves both a first run and a restart.
            var play = new Play();
            if (play.Shown("Language Menu")) play.Run("click UI Root/Language Menu/Arabic");
            if (play.Find("MessagePopup(Clone)") != null) play.Run("click UI Root/MessagePopup(Clone)/OK");
            return play;
        }

        /// <summary>A message as GlobalGameObject.ShowMessage words it: a known term translated and shaped.</summary>
        public static string Said(string term)
        {
            // Falls back to the term itself when the translation is null or empty, so untranslated
            // messages still compare equal; only translated text goes through ArabicFixer.
            string text = I2.Loc.LocalizationManager.GetTermTranslation(term);
            return string.IsNullOrEmpty(text) ? term : ArabicSupport.ArabicFixer.Fix(text);
        }

        /// <summary>Asserts that the message popup says the term, and closes it.</summary>
        public static void Says(this Play play, string term)
        {
            // Compares against Said and then clicks OK, so each call consumes one popup and the
            // next Says sees the following message.
            Assert.Equal(Said(term), play.Text("MessagePopup(Clone)/Message"));
            play.Run("click UI Root/MessagePopup(Clone)/OK");
        }

        /// <summary>Taps an object as the host's click does (for rows that share a name), then runs the wait.</summary>
        public static void Tap(this Play play, Component target, float wait = 0.5f)
        {
            // UIButton.current is set only while the onClick delegates run and is cleared
            // afterwards. Objects without a UIButton skip this step.
            UIButton button = target.GetComponent<UIButton>();
            UIButton.current = button;
            if (button != null) EventDelegate.Execute(button.onClick);
            UIButton.current = null;
            // The OnClick message is sent to the target whether or not it has a UIButton, so plain
            // rows of a grid can be tapped too.
            Engine.Send(target.gameObject, "OnClick");
            // A wait of 0 returns at once without running a frame, which lets a test tap again
            // mid-fade, as MainMenuSameDay does.
            if (wait > 0) play.Run("wait " + wait);
        }

        /// <summary>The server stand-in's file: users, contact messages, ...</summary>
        public static JsonElement ServerFile()
        {
            // The file is read fresh on every call, so each check sees the server's latest state.
            // Clone detaches the root from the JsonDocument that the using disposes.
            string file = Path.Combine(Environment.GetEnvironmentVariable("GAME_SERVER"), "server.json");
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                return doc.RootElement.Clone();
        }

        /// <summary>The users' data ("mydata") on the server.</summary>
        public static JsonElement[] Users() =>
            ServerFile().GetProperty("users").EnumerateArray().Select(u => u.GetProperty("mydata")).ToArray();

        /// <summary>The signed-in user's data on the server.</summary>
        public static JsonElement Me() => Users().Single(u => Id(u) == KiiUser.CurrentUser.ID);

        /// <summary>The first other user's data on the server.</summary>
        public static JsonElement Other() => Users().First(u => Id(u) != KiiUser.CurrentUser.ID);

        /// <summary>A body that only starts the program (a device's first run makes its account).</summary>
        public static void StartOnly() => Start();

        /// <summary>
        /// Me and Other compare this _id string against KiiUser.CurrentUser.ID. Me throws unless
        /// exactly one user matches; Other throws when there is no other user.
        /// </summary>
        public static string Id(JsonElement user) => user.GetProperty("_id").GetString();
        /// <summary>
        /// GetString and GetInt32 throw if the field is missing or has another JSON kind, which
        /// fails the test.
        /// </summary>
        public static string Str(this JsonElement user, string field) => user.GetProperty(field).GetString();
        public static int Int(this JsonElement user, string field) => user.GetProperty(field).GetInt32();
        /// <summary>
        /// Each array element is turned to text with ToString, so string IDs come back as their
        /// plain text.
        /// </summary>
        public static string[] List(this JsonElement user, string field) =>
            user.GetProperty(field).EnumerateArray().Select(e => e.ToString()).ToArray();
    }

    /// <summary>The menus of one device.</summary>
    public class MenuTests
    {
        [Fact]
        public void Start_makes_an_account_on_the_first_run_and_restores_it_on_the_next()
        {
            // Two runs in one world: the second finds the first run's account and PlayerPrefs.
            Isolated.NewWorld();
            Isolated.Run(FirstStart);
            Isolated.Run(NextStart);
        }

        static void FirstStart()
        {
            var play = new Play();
            GlobalGameObject game = GlobalGameObject.game;
            // A first run shows the language menu and not the main menu. It has already refreshed
            // data, connected, chosen Arabic and saved a token.
            Assert.True(play.Shown("Language Menu"));
            Assert.Null(play.Find("Main Menu"));
            Assert.True(game.dataRefreshed);
            Assert.True(game.photonManager.connected);
            Assert.Equal("Arabic", I2.Loc.LocalizationManager.CurrentLanguage);
            Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("token")));
            JsonElement me = MenuSteps.Me();
            // The name and short code in the server file must match what the game holds.
            Assert.Equal(me.Str("name"), game.userName);
            Assert.Equal(me.Str("shortCode"), game.shortCode);
            // Setting openedOnce by hand marks the first run as done, so the next start goes
            // straight to the main menu.
            PlayerPrefs.SetString("openedOnce", "true");
        }

        static void NextStart()
        {
            // Single fails if the first run made more than one user. The ID is read before the
            // restart so it can be compared with the account restored afterwards.
            string id = MenuSteps.Id(MenuSteps.Users().Single());
            var play = new Play();
            Assert.True(play.Shown("Main Menu"));
            Assert.Null(play.Find("Language Menu"));
            Assert.Equal(id, KiiUser.CurrentUser.ID);
            // The restart must not add a second account.
            Assert.Single(MenuSteps.Users());
            Assert.True(GlobalGameObject.game.dataRefreshed);
        }

        [Fact]
        public void Choosing_a_language_saves_it_and_opens_the_main_menu()
        {
            Isolated.NewWorld();
            Isolated.Run(ChooseLanguage);
        }

        static void ChooseLanguage()
        {
            var play = new Play();
            play.Run("click UI Root/Language Menu/Arabic");
            // Choosing a language alone is enough to write openedOnce as "true".
            Assert.Equal("true", PlayerPrefs.GetString("openedOnce"));
            Assert.True(play.Shown("Main Menu"));
            Assert.Null(play.Find("Language Menu"));
        }

        [Fact]
        public void The_main_menu_shows_the_player_and_offers_the_daily_bonus_and_the_unique_id_once()
        {
            Isolated.NewWorld();
            Isolated.Run(MainMenuFirstDay);
            Isolated.Run(MainMenuSameDay);
        }

        static void MainMenuFirstDay()
        {
            var play = new Play();
            play.Run("click UI Root/Language Menu/Arabic");
            // The first main menu shows the unique-ID popup, whose message ends with the user's ID
            // followed by closing markup.
            Assert.EndsWith(KiiUser.CurrentUser.ID + "[-][/c]", play.Text("MessagePopup(Clone)/Message"));
            play.Run("click UI Root/MessagePopup(Clone)/OK");
            JsonElement me = MenuSteps.Me();
            Assert.Equal(me.Str("name"), play.Text("Main Menu/Name"));
            // A new account starts with 1000 coins, level 1 and avatar0.
            Assert.Equal("1000", play.Text("Main Menu/Coins"));
            Assert.Equal("Lvl. 1", play.Text("Main Menu/Level"));
            Assert.Equal("avatar0", play.Get<UISprite>("Main Menu/Avatar").spriteName);

            Assert.True(play.Shown("Main Menu/Daily Bonus"));
            // The bonus offers 100, so claiming it gives 1000 + 100 = 1100, both on the label and
            // on the server.
            Assert.Equal("100", play.Text("Main Menu/Daily Bonus/currentMoney"));
            play.Run("click UI Root/Main Menu/Daily Bonus/Claim", "wait 0.5");
            Assert.False(play.Shown("Main Menu/Daily Bonus"));
            Assert.Equal("1100", play.Text("Main Menu/Coins"));
            Assert.Equal(1100, MenuSteps.Me().Int("money"));

            // Going offline shows No Connection; going back online shows Synchronizing, and the
            // status must be hidden within five seconds.
            play.Run("offline on");
            Assert.Equal(MenuSteps.Said("No Connection"), play.Text("Main Menu/Connection/Status"));
            Assert.True(play.Shown("Main Menu/Connection/Status"));
            play.Run("offline off");
            Assert.Equal(MenuSteps.Said("Synchronizing"), play.Text("Main Menu/Connection/Status"));
            play.Run("wait 5");
            Assert.False(play.Shown("Main Menu/Connection/Status"));

            play.Run("click UI Root/Main Menu/Menu");
            // The Menu button opens the circle at full scale, and Escape shrinks it to zero.
            Assert.Equal(Vector3.one, play.Find("Main Menu/Circle").transform.localScale);
            play.Run("key Escape");
            Assert.Equal(Vector3.zero, play.Find("Main Menu/Circle").transform.localScale);
        }

        static void MainMenuSameDay()
        {
            // On a restart the same day there is no popup and no bonus, and the 1100 coins from
            // the first run remain.
            var play = new Play();
            Assert.True(play.Shown("Main Menu"));
            Assert.Null(play.Find("MessagePopup(Clone)"));
            Assert.False(play.Shown("Main Menu/Daily Bonus"));
            Assert.Equal("1100", play.Text("Main Menu/Coins"));

            // A second menu tapped while the main menu fades out opens instead of the first; the
            // first, opened later, stays open once its fade-in ends.
            play.Tap(play.Get<UIButton>("Main Menu/Store"), 0);
            play.Tap(play.Get<UIButton>("Main Menu/Settings"));
            Assert.True(play.Shown("Settings Menu"));
            play.Run("click UI Root/Settings Menu/Back");
            play.Tap(play.Get<UIButton>("Main Menu/Store"), 0);
            // The second Store tap runs no frame. Advancing 0.4 seconds must then leave the Store
            // panel fully opaque.
            Engine.Run(0.4f);
            Assert.Equal(1f, play.Get<UIPanel>("Store Menu").alpha);
        }

        [Fact]
        public void The_store_sells_packs_avatars_and_chats_applies_free_offers_and_pays_a_reward_video()
        {
            Isolated.NewWorld();
            Isolated.Run(Store);
        }

        /// <summary>
        /// A click-step prefix ending at the store's scroll view, to which a grid row's path is
        /// appended.
        /// </summary>
        const string Grids = "click UI Root/Store Menu/Scroll View/";

        static void Store()
        {
            var play = MenuSteps.Start();
            GameStoreManager store = GlobalGameObject.game.storeManager;
            play.Run("click UI Root/Main Menu/Store", "click UI Root/Store Menu/Tabs/Packs");
            play.Run(Grids + "PacksGrid/2Free 0/Buttons/Free", "click UI Root/ConfirmationPopup(Clone)/Yes");
            // Row names carry a state and an index, such as "2Free", "1Owned" and "0Active".
            // Buying pack 0 renames its row to "1Owned 0" and leaves 500 of the 1000 coins.
            Assert.Contains(0, store.PacksActive);
            Assert.Equal("500", play.Text("Store Menu/Coins"));
            Assert.NotNull(play.Find("Store Menu/Scroll View/PacksGrid/1Owned 0"));

            // The pack's free avatar: offered for nothing, bought, made the active one.
            play.Run("click UI Root/Store Menu/Tabs/Avatars");
            // The avatar row's first label, inactive labels included, reads Free, and after the
            // purchase the coins stay at 500.
            Assert.Equal("Free", play.Find("Store Menu/Scroll View/AvatarsGrid/2Free 1/Buttons/Free").GetComponentsInChildren<UILabel>(true)[0].text);
            play.Run(Grids + "AvatarsGrid/2Free 1/Buttons/Free", "click UI Root/ConfirmationPopup(Clone)/Yes", "wait 1");
            Assert.NotNull(play.Find("Store Menu/Scroll View/AvatarsGrid/0Active 1"));
            Assert.Equal(1, MenuSteps.Me().Int("activeAvatar"));
            Assert.Equal("500", play.Text("Store Menu/Coins"));

            // A chat pack for coins; then what costs more than is left can't be bought.
            play.Run("click UI Root/Store Menu/Tabs/Chat", Grids + "ChatGrid/2Free 1/Buttons/Free", "click UI Root/ConfirmationPopup(Clone)/Yes");
            Assert.NotNull(play.Find("Store Menu/Scroll View/ChatGrid/1Owned 1"));
            Assert.Contains(1, store.ChatOwned);
            Assert.Equal(0, MenuSteps.Me().Int("money"));
            Assert.False(play.Get<UIButton>("Store Menu/Scroll View/ChatGrid/2Free 2/Buttons/Free").isEnabled);

            // The preview of a chat pack lists its phrases.
            play.Tap(play.Find("Store Menu/Scroll View/ChatGrid/2Free 2").transform);
            Assert.Equal("Chat pack 2", play.Text("Store Menu/Popup/Title"));
            Assert.Equal(GameConstants.ChatValues(2, 0), play.Text("Store Menu/Popup/Containers/ChatGrid/chats/Phrase 0"));
            play.Run("click UI Root/Store Menu/Popup/Close");

            // The card set owned from the start made active again after a free one was bought.
            play.Run("click UI Root/Store Menu/Tabs/Cards", Grids + "CardsGrid/2Free 0/Buttons/Free", "click UI Root/ConfirmationPopup(Clone)/Yes", "wait 1");
            // Buying card set 0 leaves CardIndex at 0. Pressing Owned on set 6 makes 6 the active
            // set and renames its row to "0Active 6".
            Assert.Equal(0, store.CardIndex);
            play.Run(Grids + "CardsGrid/1Owned 6/Buttons/Owned", "wait 1");
            Assert.Equal(6, store.CardIndex);
            Assert.NotNull(play.Find("Store Menu/Scroll View/CardsGrid/0Active 6"));

            // With 0 coins left, the Coins 0 purchase must bring both the label and the server to
            // 200.
            play.Run("click UI Root/Store Menu/Tabs/Coins", Grids + "CurrencyGrid/Coins 0/Buttons/Buy", "wait 1");
            Assert.Equal("200", play.Text("Store Menu/Coins"));
            Assert.Equal(200, MenuSteps.Me().Int("money"));
        }

        [Fact]
        public void The_profile_shows_the_player_changes_the_name_and_befriends_and_removes_another_user()
        {
            // The first device checks its own profile, renames itself and sends a request to the
            // other user. The second device, whose Other is that first user, asks back and then
            // removes the friend.
            SocialTests.AcrossDevices(OwnProfileAndAnother, AnotherProfileAsksBackAndRemoves);
        }

        static void OwnProfileAndAnother()
        {
            var play = MenuSteps.Start();
            play.Run("click UI Root/Main Menu/Menu", "click UI Root/Main Menu/Circle/Profile");
            Assert.Equal(GlobalGameObject.game.userName, play.Text("Profile Menu/Name"));
            Assert.Equal("1000", play.Text("Profile Menu/Coins"));
            Assert.Equal("1000", play.Text("Profile Menu/Elo"));
            Assert.Equal("Lv. 1", play.Text("Profile Menu/Level Bar/Level"));
            // A player's own profile has no Add Friend button.
            Assert.Null(play.Find("Profile Menu/Add Friend"));

            // The new name reaches the server right away, and the main menu shows it after the
            // detour through the avatar store.
            play.Run("click UI Root/Profile Menu/Edit Name", "set UI Root/Change Name/Name Saad", "click UI Root/Change Name/OK");
            Assert.Equal("Saad", MenuSteps.Me().Str("name"));
            play.Run("click UI Root/Profile Menu/Edit Avatar");
            Assert.True(play.Shown("Store Menu"));
            Assert.NotNull(play.Find("Store Menu/Scroll View/AvatarsGrid"));
            play.Run("click UI Root/Store Menu/Back");
            Assert.Equal("Saad", play.Text("Main Menu/Name"));

            JsonElement other = MenuSteps.Other();
            // Another user's profile opens through a call step with their ID. It has no Edit Name,
            // and Add Friend records the request in that user's friendRequests.
            play.Run("call MenuManager.OpenUserProfile " + MenuSteps.Id(other));
            Assert.Equal(other.Str("name"), play.Text("Profile Menu/Name"));
            Assert.Null(play.Find("Profile Menu/Edit Name"));
            play.Run("click UI Root/Profile Menu/Add Friend");
            play.Says("Friend request sent");
            Assert.Contains(KiiUser.CurrentUser.ID, MenuSteps.Other().List("friendRequests"));
        }

        static void AnotherProfileAsksBackAndRemoves()
        {
            var play = MenuSteps.Start();
            string other = "call MenuManager.OpenUserProfile " + MenuSteps.Id(MenuSteps.Other());
            // Asking back someone who has already sent a request must leave exactly one friend ID
            // after a second.
            play.Run(other, "click UI Root/Profile Menu/Add Friend", "click UI Root/MessagePopup(Clone)/OK", "wait 1");
            Assert.Single(MenuSteps.Me().List("friendIds"));
            play.Run("click UI Root/Profile Menu/Back", other);
            // The other profile shows the name the first device set.
            Assert.Equal("Saad", play.Text("Profile Menu/Name"));
            // A confirmed removal empties friendIds and brings back the Add Friend button.
            play.Run("click UI Root/Profile Menu/Remove Friend", "click UI Root/ConfirmationPopup(Clone)/Yes");
            Assert.Empty(MenuSteps.Me().List("friendIds"));
            Assert.NotNull(play.Find("Profile Menu/Add Friend"));
        }

        [Fact]
        public void Settings_keep_the_volume_after_a_restart_block_requests_on_the_server_and_send_the_contact_form()
        {
            Isolated.NewWorld();
            Isolated.Run(ChangeSettings);
            Isolated.Run(SettingsAfterRestart);
        }

        /// <summary>
        /// A path prefix for the controls on the Settings page.
        /// </summary>
        const string SettingsPage = "UI Root/Settings Menu/Pages/Settings/";

        static void ChangeSettings()
        {
            var play = MenuSteps.Start();
            // The music slider at 0.3 must reach both PlayerPrefs and SoundManager, compared to
            // three decimals, and the block toggle must reach the server.
            play.Run("click UI Root/Main Menu/Settings", "set " + SettingsPage + "Music 0.3", "set " + SettingsPage + "Block Friend Requests on");
            Assert.Equal(0.3f, PlayerPrefs.GetFloat("musicVol"), 3);
            Assert.Equal(0.3f, SoundManager.GetVolumeMusic(), 3);
            Assert.True(MenuSteps.Me().GetProperty("friendRequestsBlocked").GetBoolean());
            Assert.Equal(KiiUser.CurrentUser.ID, play.Text("Settings Menu/Pages/Settings/Unique ID"));

            string contact = "UI Root/Settings Menu/Pages/Contact/";
            play.Run("click UI Root/Settings Menu/Tabs/Contact");
            Assert.True(play.Shown("Settings Menu/Pages/Contact"));
            Assert.False(play.Shown("Settings Menu/Pages/Settings"));
            play.Run("set " + contact + "Subject Cards", "set " + contact + "Message Slow", "click " + contact + "Send");
            play.Says("Message sent successfully, we will review it as soon as possible");
            // Single fails unless exactly one contact was stored. The body only has to end with
            // the message, since other text may come before it.
            JsonElement sent = MenuSteps.ServerFile().GetProperty("contacts").EnumerateArray().Single();
            Assert.Equal("Cards", sent.Str("subject"));
            Assert.EndsWith("Slow", sent.Str("body"));
        }

        static void SettingsAfterRestart()
        {
            var play = MenuSteps.Start();
            // After the restart the volume is applied before the settings menu opens, and the
            // slider and toggle show the saved values.
            Assert.Equal(0.3f, SoundManager.GetVolumeMusic(), 3);
            play.Run("click UI Root/Main Menu/Settings");
            Assert.Equal(0.3f, play.Get<UISlider>("Settings Menu/Pages/Settings/Music").value, 3);
            Assert.True(play.Get<UIToggle>("Settings Menu/Pages/Settings/Block Friend Requests").value);
        }

        [Fact]
        public void Rate_us_asks_two_hours_after_the_first_run_then_yes_rates_and_no_opens_the_contact_page()
        {
            Isolated.NewWorld();
            Isolated.Run(FirstRunMarksTheTime);
            Isolated.Run(YesRates);
            Isolated.Run(NoOpensContact);
        }

        /// <summary>
        /// Stores the local time shifted back by the given hours, as its ToBinary long in text,
        /// under rateUs. Three hours puts the mark past the two hours named by the test.
        /// </summary>
        static void MarkHoursAgo(double hours) => PlayerPrefs.SetString("rateUs", "" + DateTime.Now.AddHours(-hours).ToBinary());

        static void FirstRunMarksTheTime()
        {
            MenuSteps.Start();
            // The first start must have written the mark within the last minute. It is then
            // backdated so that the next start asks.
            long mark = long.Parse(PlayerPrefs.GetString("rateUs"));
            Assert.InRange((DateTime.Now - DateTime.FromBinary(mark)).TotalMinutes, 0, 1);
            MarkHoursAgo(3);
        }

        static void YesRates()
        {
            var play = MenuSteps.Start();
            // The answer steps reply yes and then rated, which must set rateUs to "-1". The mark
            // is backdated again so the next start asks once more.
            play.Run("answer yes", "answer rated");
            Assert.Equal("-1", PlayerPrefs.GetString("rateUs"));
            MarkHoursAgo(3);
        }

        static void NoOpensContact()
        {
            var play = MenuSteps.Start();
            // Answering no and then yes must open the contact page and leave rateUs different from
            // "-1".
            play.Run("answer no", "answer yes", "wait 0.5");
            Assert.True(play.Shown("Settings Menu/Pages/Contact"));
            Assert.NotEqual("-1", PlayerPrefs.GetString("rateUs"));
        }

        [Fact]
        public void Screens_between_show_confirmations_loading_overlays_price_labels_countdowns_tips_and_turn_timers()
        {
            Isolated.NewWorld();
            Isolated.Run(ScreensBetween);
        }

        static void ScreensBetween()
        {
            var play = MenuSteps.Start();
            play.Run("click UI Root/Main Menu/Store", "click UI Root/Store Menu/Tabs/Packs");
            // Pack 1's price label shows "1k", and its Owned label holds the translated Owned
            // text.
            Assert.Equal("1k", play.Text("Store Menu/Scroll View/PacksGrid/2Free 1/Buttons/Free/displayP"));
            Assert.Equal(MenuSteps.Said("Owned"), Host.Kit.Find("UI Root/Store Menu/Scroll View/PacksGrid/2Free 1/Buttons/Owned/price").GetComponent<UILabel>().text);
            // No closes the popup without buying anything.
            play.Run(Grids + "PacksGrid/2Free 1/Buttons/Free", "click UI Root/ConfirmationPopup(Clone)/No");
            Assert.Null(play.Find("ConfirmationPopup(Clone)"));
            Assert.Empty(GlobalGameObject.game.storeManager.PacksActive);

            // Yes: the network overlay covers the request; the bought pack counts down its day.
            play.Run(Grids + "PacksGrid/2Free 1/Buttons/Free");
            // A wait of 0 checks the overlay while the request is still running; one second later
            // it must be gone.
            play.Tap(play.Get<UIButton>("ConfirmationPopup(Clone)/Yes"), 0);
            Assert.True(NetworkLoadingBehaviour.Instance.IsLoading);
            play.Run("wait 1");
            Assert.False(NetworkLoadingBehaviour.Instance.IsLoading);
            Assert.False(play.Shown("NetworkLoading(Clone)"));
            // The bought pack's timer must read 23 or 24 hours in hh:mm:ss form.
            Assert.Matches(@"^2[34]:\d\d:\d\d$", play.Text("Store Menu/Scroll View/PacksGrid/0Active 1/Timer"));

            // The opponent reel: a tip, and names shrinking away from its centre.
            Assert.Contains(play.Text("Choosing Opponent/Tip"), Enumerable.Range(0, 12).Select(i => MenuSteps.Said("Tip" + i)));
            Assert.Equal(0.6f, play.Find("Choosing Opponent/Reel/Opponent 1").transform.localScale.x, 2);

            // The scene-loading overlay between the menu and the game.
            play.Run("click UI Root/Store Menu/Back", "click UI Root/Main Menu/Play");
            // Tapping bot 0 without a wait and running 0.3 seconds catches the scene-loading
            // overlay; three seconds later the game scene must be loaded with the overlay gone.
            play.Tap(play.Get<UIButton>("Bot Menu/Bots/Bot_0"), 0);
            Engine.Run(0.3f);
            Assert.True(play.Shown("SceneLoading(Clone)"));
            play.Run("wait 3");
            Assert.Equal("GameScene", Engine.SceneName);
            Assert.Null(play.Find("SceneLoading(Clone)"));

            // The local seat's turn timer counts down, and its end plays for the player.
            int left = int.Parse(play.Text("GameNGUI/Players/Player South/Timer"));
            Assert.InRange(left, 1, 29);
            Assert.NotNull(play.Find("GameNGUI/TakeBidCard"));
            play.Run("wait " + left);
            Assert.Null(play.Find("GameNGUI/TakeBidCard"));
        }
    }
}
