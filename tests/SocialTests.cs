/*
 * Runs the game's social features end to end through the menu UI, with several simulated devices
 * taking turns against one shared world directory so that every device reads and writes the same
 * server file. A test picks a device with Isolated.Device and then runs a body with Isolated.Run.
 * Each body starts the menu through MenuSteps.Start and checks both the UI on screen and the
 * server JSON, which it reads through MenuSteps.Me, Other and ServerFile. The order of bodies
 * matters, because each body depends on what earlier ones left on the server, such as requests,
 * gifts and invites.
 */
using System;
using System.Linq;
using System.Text.Json;
using Host;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Friends, notifications, leaderboards, Facebook and gifts, across devices of one server.</summary>
    public class SocialTests
    {
        /// <summary>
        /// Friends is a full path from UI Root and is used in click and set commands; FriendRows is
        /// relative, so it is used as is with Text and Find and is prefixed with "UI Root/" for
        /// clicks.
        /// </summary>
        const string Friends = "UI Root/Friends/";
        const string FriendRows = "Friends/Scroller/Scroll View/Friends/";

        /// <summary>Device b starts; then device a runs its body, and b and a again the others given.</summary>
        internal static void AcrossDevices(Action onA, Action onB = null, Action thenOnA = null)
        {
            // All devices of one test share this directory, so their users end up in the same
            // server file.
            string dir = Isolated.NewWorld();
            // Device b starts once before any body runs, so a second user already exists when
            // device a runs its first body.
            Isolated.Device(dir, "b");
            Isolated.Run(MenuSteps.StartOnly);
            // Even positions map to a and odd ones to b: onA runs on a, onB on b and thenOnA on a
            // again.
            foreach (var step in new[] { onA, onB, thenOnA }.Select((body, i) => new { body, device = i % 2 == 0 ? "a" : "b" }))
            {
                // Stops at the first missing body, so a null onB also skips thenOnA.
                if (step.body == null) break;
                Isolated.Device(dir, step.device);
                Isolated.Run(step.body);
            }
        }

        /// <summary>Adds the other user by their friend code from the friends panel.</summary>
        internal static void AddOther(Play play)
        {
            // Reads the other user's shortCode from the server file and types it into the add
            // field.
            play.Run("click UI Root/Main Menu/Menu", "click UI Root/Main Menu/Circle/Friends",
                "set " + Friends + "Add Friend/Code " + MenuSteps.Other().Str("shortCode"), "click " + Friends + "Add Friend/Add");
        }

        /// <summary>
        /// Finds the user's record by id and returns its pushes; Single throws if that id is
        /// missing or appears twice.
        /// </summary>
        static JsonElement[] Pushes(JsonElement user) =>
            MenuSteps.ServerFile().GetProperty("users").EnumerateArray()
                .Single(u => u.Str("id") == MenuSteps.Id(user)).GetProperty("pushes").EnumerateArray().ToArray();

        [Fact]
        public void Friends_are_added_by_code_listed_invited_asked_for_help_and_removed()
        {
            AcrossDevices(RequestByCode, AskBackAndInvite, RejectAskAndRemove);
        }

        static void RequestByCode()
        {
            var play = MenuSteps.Start();
            AddOther(play);
            // The panel also shows this device's own code, which must equal the game's shortCode.
            Assert.Equal(GlobalGameObject.game.shortCode, play.Text("Friends/My Code"));
            play.Says("Friend request sent");
            // The request is stored on the other user's record, under friendRequests.
            Assert.Contains(KiiUser.CurrentUser.ID, MenuSteps.Other().List("friendRequests"));
        }

        static void AskBackAndInvite()
        {
            var play = MenuSteps.Start();
            JsonElement a = MenuSteps.Other();
            AddOther(play);
            play.Says("Friend request sent");
            // Device a already sent a request, so this add makes them friends at once instead of
            // sending another request.
            Assert.Contains(MenuSteps.Id(a), MenuSteps.Me().List("friendIds"));

            // Asking back befriends both and tells both: the push becomes a popup when the popup
            // interval is up (Skip leaves one second of real time).
            play.Run("click UI Root/Notification Popup/Skip");
            // 1100 ms gets past that second with a margin, and the following wait lets frames run
            // so the popup can appear.
            System.Threading.Thread.Sleep(1100);
            play.Run("wait 0.5");
            Assert.True(play.Shown("Notification Popup"));
            // The expected text is the FriendAcceptNotification term formatted with a's name and
            // passed through ConvertToNGUIArabicText, so it matches whatever language is active.
            Assert.Equal(UnityConstants.ConvertToNGUIArabicText(string.Format(I2.Loc.LocalizationManager.GetTermTranslation("FriendAcceptNotification"), a.Str("name"))),
                play.Text("Notification Popup/content"));

            play.Run("click " + Friends + "Close", "click UI Root/Main Menu/Circle/Friends");
            // The friend row is named after a, and a user who has only started shows level 1.
            Assert.Equal("Lv. 1", play.Text(FriendRows + a.Str("name") + "/labels/Description"));

            // Picking the first level in the matching menu for a sends a GameInvite push to a.
            play.Run("call MenuManager.OpenFriendMatchingMenu " + MenuSteps.Id(a), "click UI Root/Level Menu/Scroll View/Level_0");
            Assert.True(play.Shown("Level Menu/Invite"));
            Assert.Contains(Pushes(a), p => p.Str("topic") == "GameInvite");
            // When 30 seconds go by with no answer, the invite is cancelled and the game returns
            // to the main menu.
            play.Run("wait 30");
            play.Says("Friend invitiation cancelled because there was no response from the user");
            Assert.True(play.Shown("Main Menu"));
        }

        static void RejectAskAndRemove()
        {
            var play = MenuSteps.Start();
            JsonElement b = MenuSteps.Other();
            // The invite that b sent in AskBackAndInvite shows up as a popup when a starts.
            Assert.True(play.Shown("Invite Popup"));
            play.Run("click UI Root/Invite Popup/Reject");
            Assert.Contains(Pushes(b), p => p.Str("topic") == "GameRefuse");

            // In the list opened from Ask Friends, b's row carries the prefix "1-" before the
            // name.
            play.Run("call NGUIOutOfCoinsBehaviour.Show", "click UI Root/Out Of Coins/Ask Friends", "click UI Root/" + FriendRows + "1-" + b.Str("name") + "/Buttons/ask");
            Assert.Contains(MenuSteps.Other().GetProperty("notifications").EnumerateArray(), n => n.Int("type") == (int)NGuiNotification.NotiType.AskedForHelp);
            // After asking, b's row is found under the "91-" prefix.
            Assert.NotNull(play.Find(FriendRows + "91-" + b.Str("name")));

            play.Run("click " + Friends + "Close", "click UI Root/Main Menu/Menu", "click UI Root/Main Menu/Circle/Friends");
            play.Run("click UI Root/" + FriendRows + b.Str("name") + "/Buttons/remove", "click UI Root/ConfirmationPopup(Clone)/Yes");
            Assert.Null(play.Find(FriendRows + b.Str("name")));
            // Removing a friend clears the friendIds of both users.
            Assert.Empty(MenuSteps.Me().List("friendIds"));
            Assert.Empty(MenuSteps.Other().List("friendIds"));
        }

        [Fact]
        public void Notifications_show_an_invite_first_then_list_with_accept_gift_delete_profile_and_clear()
        {
            AcrossDevices(RequestGiftAndInvite, NotificationMenu);
        }

        static void RequestGiftAndInvite()
        {
            var play = MenuSteps.Start();
            string b = MenuSteps.Id(MenuSteps.Other());
            AddOther(play);
            // Sends two gifts of 100 and 50 straight through the api, and the callbacks ignore the
            // result.
            GlobalGameObject.game.api.SendGift(b, 100, r => { });
            GlobalGameObject.game.api.SendGift(b, 50, r => { });
            // Closes the message popup before closing the friends panel.
            play.Run("click UI Root/MessagePopup(Clone)/OK", "click " + Friends + "Close");
            // Cancelling the invite closes the invite panel.
            play.Run("call MenuManager.OpenFriendMatchingMenu " + b, "click UI Root/Level Menu/Scroll View/Level_0", "click UI Root/Level Menu/Invite/Cancel");
            Assert.False(play.Shown("Level Menu/Invite"));
            Assert.Equal(3, MenuSteps.Other().GetProperty("notifications").GetArrayLength());
        }

        static void NotificationMenu()
        {
            var play = MenuSteps.Start();
            JsonElement a = MenuSteps.Other();
            Assert.True(play.Shown("Invite Popup"));
            // The invite comes first, and the notification popup is held back while the invite
            // popup is open.
            Assert.False(play.Shown("Notification Popup"));
            // The badge shows the three notifications that RequestGiftAndInvite left on the
            // server.
            Assert.Equal("3", play.Text("Main Menu/Notifications/Badge/Count"));
            Assert.True(play.Shown("Main Menu/Menu/Badge"));

            play.Run("click UI Root/Main Menu/Notifications", "wait 0.5");
            // Opening the list clears the badge.
            Assert.False(play.Shown("Main Menu/Notifications/Badge"));
            Transform list = play.Find("Notifications/Scroller/Scroll View/Notifications").transform;
            // Queries the rows again on every call, so each count reflects the list as it is now.
            Func<NotificationButton.NotificationButtonType, NotificationButton[]> buttons = type =>
                list.GetComponentsInChildren<NotificationButton>().Where(n => n.type == type).ToArray();
            Assert.Equal(3, buttons(NotificationButton.NotificationButtonType.Delete).Length);
            Assert.Equal(a.Str("name"), list.GetChild(1).Find("labels/Name").GetComponent<UILabel>().text);

            // Accepting the request makes a a friend and removes that row, so the rows with Delete
            // buttons drop from 3 to 2.
            play.Tap(buttons(NotificationButton.NotificationButtonType.FriendAccept).Single());
            Assert.Contains(MenuSteps.Id(a), MenuSteps.Me().List("friendIds"));
            Assert.Equal(2, buttons(NotificationButton.NotificationButtonType.Delete).Length);

            // The first SendGift button opens the Send Gift panel for a.
            play.Tap(buttons(NotificationButton.NotificationButtonType.SendGift)[0]);
            Assert.True(play.Shown("Send Gift"));
            Assert.Equal(a.Str("name"), play.Text("Send Gift/name"));
            play.Run("click UI Root/Send Gift/Close");

            // Deleting the first row leaves a single notification, both in the list and on the
            // server.
            play.Tap(buttons(NotificationButton.NotificationButtonType.Delete)[0]);
            Assert.Single(buttons(NotificationButton.NotificationButtonType.Delete));
            Assert.Single(MenuSteps.Me().GetProperty("notifications").EnumerateArray());

            // Tapping the avatar of the remaining row opens a's profile and hides the
            // notifications list.
            play.Tap(list.GetComponentInChildren<UIDragScrollView>().transform.Find("avatar"), 1);
            Assert.Equal(a.Str("name"), play.Text("Profile Menu/Name"));
            Assert.False(play.Shown("Notifications"));

            // Clear followed by confirmation empties both the list and the server record.
            play.Run("click UI Root/Profile Menu/Back", "click UI Root/Main Menu/Notifications", "click UI Root/Notifications/Clear", "click UI Root/ConfirmationPopup(Clone)/Yes");
            Assert.Empty(buttons(NotificationButton.NotificationButtonType.Delete));
            Assert.Empty(MenuSteps.Me().GetProperty("notifications").EnumerateArray());
        }

        [Fact]
        public void A_gift_sends_the_slider_share_of_the_coins_to_another_user()
        {
            AcrossDevices(SendGift);
        }

        static void SendGift()
        {
            var play = MenuSteps.Start();
            JsonElement b = MenuSteps.Other();
            play.Run("call NGUISendGiftBehaviour.ShowSendGiftMenu " + MenuSteps.Id(b) + " " + b.Str("name") + " 0");
            Assert.True(play.Shown("Send Gift"));
            // The user starts with 1000 coins, so a slider value of 0.25 gives 250; that leaves
            // 1000 − 250 = 750 here and gives b 1000 + 250 = 1250.
            Assert.Equal("1000", play.Text("Send Gift/Total"));
            play.Run("set UI Root/Send Gift/Slider 0.25");
            Assert.Equal("250", play.Text("Send Gift/Amount"));
            play.Run("click UI Root/Send Gift/Send");
            Assert.False(play.Shown("Send Gift"));
            Assert.Equal("750", play.Text("Main Menu/Coins"));
            Assert.Equal(750, MenuSteps.Me().Int("money"));
            b = MenuSteps.Other();
            Assert.Equal(1250, b.Int("money"));
            // The first notification on b carries the amount that was sent.
            Assert.Equal(250, b.GetProperty("notifications")[0].GetProperty("data").Int("amount"));
        }

        [Fact]
        public void Leaderboards_list_the_players_around_me_and_the_top_players_and_open_a_profile()
        {
            string dir = Isolated.NewWorld();
            // b starts and then a checks the board; c, d and e then start, and a runs again with
            // five users in all.
            var steps = new[] { ("b", (Action)MenuSteps.StartOnly), ("a", Leaderboards), ("c", MenuSteps.StartOnly),
                ("d", MenuSteps.StartOnly), ("e", MenuSteps.StartOnly), ("a", ScrolledToMyRow) };
            foreach (var (device, body) in steps)
            {
                Isolated.Device(dir, device);
                Isolated.Run(body);
            }
        }

        /// <summary>
        /// Collects the text of the "Name" labels in hierarchy order, which gives the rows top to
        /// bottom.
        /// </summary>
        static string[] BoardNames(Play play) =>
            play.Find("Leaderboards/Scroll View/Grid").GetComponentsInChildren<UILabel>().Where(l => l.name == "Name").Select(l => l.text).ToArray();

        static void Leaderboards()
        {
            var play = MenuSteps.Start();
            JsonElement b = MenuSteps.Other();
            // b is expected above a, and a's own row comes last and is yellow.
            string[] ranked = { b.Str("name"), GlobalGameObject.game.userName };
            play.Run("click UI Root/Main Menu/Leaderboards", "wait 0.5");
            Assert.True(play.Shown("Leaderboards"));
            Assert.Equal(ranked, BoardNames(play));
            Assert.Equal(Color.yellow, play.Find("Leaderboards/Scroll View/Grid").GetComponentsInChildren<UILabel>().Last(l => l.name == "Name").color);

            // A name changed on the server shows only if Top Players loads the board again.
            GlobalGameObject.game.api.ChangeName("Zed", r => { });
            play.Run("click UI Root/Leaderboards/Top Players", "wait 0.5");
            Assert.Equal(new[] { b.Str("name"), "Zed" }, BoardNames(play));

            // Tapping the first button in the grid, which is b's row, opens b's profile and closes
            // the leaderboards.
            play.Tap(play.Find("Leaderboards/Scroll View/Grid").GetComponentInChildren<UIButton>(), 1);
            Assert.False(play.Shown("Leaderboards"));
            Assert.Equal(b.Str("name"), play.Text("Profile Menu/Name"));
        }

        /// <summary>Four players rank above Zed: the list scrolls to Zed's row inside a clipped area that stays in place.</summary>
        static void ScrolledToMyRow()
        {
            var play = MenuSteps.Start();
            UIPanel view = Kit.Find("UI Root/Leaderboards/Scroll View").GetComponent<UIPanel>();
            // The sum of the panel's y position and its clip offset marks the visible area;
            // scrolling moves the two in opposite directions, so the sum should not change.
            float clipped = view.transform.localPosition.y + view.clipOffset.y;
            play.Run("click UI Root/Main Menu/Leaderboards", "wait 0.5");
            // IndexOf returns 4 for the fifth row, and 4 + 1 = 5; if Zed is missing, the value is
            // -1 + 1 = 0 and the check fails.
            Assert.Equal(5, Array.IndexOf(BoardNames(play), "Zed") + 1);
            // The panel must have moved, which shows the list really scrolled.
            Assert.NotEqual(0, view.transform.localPosition.y);
            // The check compares to 3 decimal places, which allows for float drift.
            Assert.Equal(clipped, view.transform.localPosition.y + view.clipOffset.y, 3);
        }

        [Fact]
        public void Facebook_links_the_account_befriends_linked_friends_and_restores_the_account_after_a_logout()
        {
            string dir = Isolated.NewWorld("fb200");
            Isolated.Device(dir, "b");
            Isolated.Run(LinkFacebook);
            // Set after b's body has run, so only device a's bodies run with this value.
            Environment.SetEnvironmentVariable("GAME_FACEBOOK", "fb100:fb200");
            Isolated.Device(dir, "a");
            Isolated.Run(LinkLogOutAndRestore);
            // Runs on device a again, after the link, logout and restore.
            Isolated.Run(FriendsHandedOnWhileTheListLoads);
        }

        static void LinkFacebook()
        {
            var play = MenuSteps.Start();
            play.Run("click UI Root/Main Menu/Facebook/Link");
            // The fbid is stored both on the server and in the game, and the link button is
            // removed.
            Assert.Equal("fb200", MenuSteps.Me().Str("fbid"));
            Assert.Equal("fb200", GlobalGameObject.game.fbid);
            Assert.Null(play.Find("Main Menu/Facebook"));
        }

        static void LinkLogOutAndRestore()
        {
            var play = MenuSteps.Start();
            string me = KiiUser.CurrentUser.ID, b = MenuSteps.Id(MenuSteps.Other());
            play.Run("click UI Root/Main Menu/Facebook/Link", "wait 0.5");
            Assert.Equal("fb100", MenuSteps.Me().Str("fbid"));
            // After linking, a's friendIds hold exactly b, and the friend manager knows b too.
            Assert.Equal(new[] { b }, MenuSteps.Me().List("friendIds"));
            Assert.Contains(b, GlobalGameObject.game.friNotiManager.friendIds);

            // Logging out through Settings switches to a different user ID, and the label goes
            // back to the login text.
            play.Run("click UI Root/Main Menu/Settings", "click UI Root/Settings Menu/Pages/Settings/Facebook", "click UI Root/ConfirmationPopup(Clone)/Yes", "wait 1");
            Assert.NotEqual(me, KiiUser.CurrentUser.ID);
            Assert.Equal(MenuSteps.Said("Login with facebook"), play.Text("Settings Menu/Pages/Settings/Facebook/Label"));

            // Linking again and confirming restores the first account, and the saved token matches
            // that user's token on the server.
            play.Run("click UI Root/Settings Menu/Back", "click UI Root/Main Menu/Facebook/Link", "click UI Root/ConfirmationPopup(Clone)/Yes", "wait 1");
            Assert.Equal(me, KiiUser.CurrentUser.ID);
            Assert.Equal(MenuSteps.ServerFile().GetProperty("users").EnumerateArray().Single(u => u.Str("id") == me).Str("token"), PlayerPrefs.GetString("token"));
            Assert.Null(play.Find("Main Menu/Facebook"));

            // The restored account's friend, loaded before the logout, is listed again.
            play.Run("click UI Root/Main Menu/Menu", "click UI Root/Main Menu/Circle/Friends");
            Assert.NotNull(play.Find(FriendRows + MenuSteps.Other().Str("name")));
        }

        /// <summary>A link hands on the user's friends (as LinkFacebook does) before the start's own load has returned.</summary>
        static void FriendsHandedOnWhileTheListLoads()
        {
            Scenes.Start();
            // Steps up to 300 frames until the manager exists; if it never appears, friends is
            // null and the next line throws.
            for (int frame = 0; frame < 300 && GlobalGameObject.game.friNotiManager == null; frame++) Engine.Step();
            GameFriendNotificationManager friends = GlobalGameObject.game.friNotiManager;
            // Adds back the manager's own friend ids while its start-up load may still be in
            // flight.
            friends.AddFriends(friends.friendIds.ToArray());
            Engine.Run(1);
            // The sequence check fails if b is listed twice, so the double load must not duplicate
            // friends.
            Assert.Empty(Engine.Errors);
            Assert.Equal(new[] { MenuSteps.Id(MenuSteps.Other()) }, friends.friends.Select(f => f.id));
        }
    }
}
