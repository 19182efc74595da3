// The host's builder for MenuScene: UI Root with MenuManager and its menus (language, main, store,
// profile, bots, levels, settings), the overlays the menus open (friends, notifications,
// leaderboards, send gift, out of coins, choosing an opponent, changing the name), the rate-us
// opener, and the buttons the notification rows copy. Only what the scripts look up or bind is
// made; there is no art. The store is in MenuSceneStore.cs.
using System.Linq;
using Assets.Scripts.SinglePlayer;
using UnityEngine;

namespace Host
{
    public static partial class MenuScene
    {
        /// <summary>The buttons NGUINotificationBehaviour loads onto its rows.</summary>
        public static void RegisterResources()
        {
            // Four prefabs, one per NotificationButtonType, each registered under
            // "NotificationButtons/" plus its name.
            NotificationButtonPrefab("gift", NotificationButton.NotificationButtonType.SendGift);
            NotificationButtonPrefab("accept", NotificationButton.NotificationButtonType.FriendAccept);
            NotificationButtonPrefab("refuse", NotificationButton.NotificationButtonType.FriendRefuse);
            NotificationButtonPrefab("delete", NotificationButton.NotificationButtonType.Delete);
        }

        /// <summary>
        /// Each prefab carries a UIButton, a BoxCollider to be tappable, and a NotificationButton
        /// that records which action it stands for.
        /// </summary>
        static void NotificationButtonPrefab(string name, NotificationButton.NotificationButtonType type)
        {
            GameObject prefab = Engine.Prefab(name);
            prefab.AddComponent<UIButton>();
            prefab.AddComponent<BoxCollider>();
            prefab.AddComponent<NotificationButton>().type = type;
            Engine.RegisterResource("NotificationButtons/" + name, prefab);
        }

        /// <summary>
        /// Order matters: an overlay must exist before the menu that holds it. SendGift comes
        /// before Friends, and Friends before Notifications and OutOfCoins. The store is made
        /// before Profile and ChangeName wire buttons to it.
        /// </summary>
        public static void Build()
        {
            GameObject root = Scenes.UIRoot();
            // MenuManager sits on UI Root itself, and each menu field below points at a direct
            // child.
            MenuManager manager = root.AddComponent<MenuManager>();

            // Menus: direct children of the MenuManager's object.
            var language = Kit.Child<NGUILanguageBehaviour>(root, "Language Menu");
            var main = Kit.Child<NGUIMainBehaviour>(root, "Main Menu");
            NGUIStoreBehaviour store = Store(root);
            var profile = Kit.Child<NGUIProfileBehaviour>(root, "Profile Menu");
            var bots = Kit.Child<NGUIAISelectionBehaviour>(root, "Bot Menu");
            var levels = Kit.Child<NGUILevelSelectionBehaviour>(root, "Level Menu");
            var settings = Kit.Child<NGUISettingsBehaviour>(root, "Settings Menu");
            manager.LanguageMenu = language;
            manager.MainMenu = main;
            manager.StoreMenu = store;
            manager.ProfileMenu = profile;
            manager.AISelectionMenu = bots;
            manager.LevelSelectionMenu = levels;
            manager.SettingsMenu = settings;

            // Overlays: always active, shown by their alpha.
            NGUISendGiftBehaviour gift = SendGift(root);
            NGUIFriendBehaviour friends = Friends(root, manager, gift);
            NGUINotificationBehaviour notifications = Notifications(root, manager, friends);
            NGUILeaderboardsBehaviour boards = Leaderboards(root, manager);
            NGUIOutOfCoinsBehaviour outOfCoins = OutOfCoins(root, manager, friends);
            ChoosingOpponent choosing = Choosing(root);
            // Fills the store's change-name fields, so it must follow Store(root).
            ChangeName(root, store);
            Kit.Child<RateUsOpener>(root, "Rate Us").menuManager = manager;

            // The menus are filled last, once every overlay they reference exists.
            Language(language, manager);
            MainMenu(main, manager, friends, notifications, boards, outOfCoins);
            Profile(profile, store);
            Bots(bots, manager);
            LevelSelection(levels, manager, choosing);
            Settings(settings, manager, main);
        }

        /// <summary>Choosing a language saves openedOnce and opens the main menu.</summary>
        static void Language(NGUILanguageBehaviour language, MenuManager manager)
        {
            // Each language button is bound first to the behaviour's Save and then to
            // OpenMainMenu. Delegates run in list order, so the choice is saved before the main
            // menu opens.
            foreach (string name in new[] { "English", "Arabic" })
            {
                UIButton button = Kit.Button(language.gameObject, name, language, "Save");
                Kit.Bind(button.onClick, manager, "OpenMainMenu");
                UIToggle toggle = button.gameObject.AddComponent<UIToggle>();
                // The English button's toggle goes to enToggle and the Arabic one's to frToggle.
                if (name == "English") language.enToggle = toggle; else language.frToggle = toggle;
            }
        }

        /// <summary>Bot_0 to Bot_9 under Bots, each with its Lock.</summary>
        static void Bots(NGUIAISelectionBehaviour bots, MenuManager manager)
        {
            // bots.bots is the transform of the "Bots" child. The ten buttons go under it, not
            // directly under the menu.
            bots.bots = Kit.Child(bots.gameObject, "Bots").transform;
            // Each of Bot_0 to Bot_9 is bound to SelectBot and carries a child sprite named
            // "Lock".
            for (int i = 0; i < 10; i++)
                Kit.Sprite(Kit.Button(bots.bots.gameObject, "Bot_" + i, bots, "SelectBot").gameObject, "Lock");
            Kit.Button(bots.gameObject, "Back", manager, "OpenMainMenu");
        }

        static void MainMenu(NGUIMainBehaviour main, MenuManager manager, NGUIFriendBehaviour friends,
            NGUINotificationBehaviour notifications, NGUILeaderboardsBehaviour boards, NGUIOutOfCoinsBehaviour outOfCoins)
        {
            GameObject m = main.gameObject;
            main.friendMenu = friends;
            main.outOfCoins = outOfCoins;
            main.avatar = Kit.Sprite(m, "Avatar");
            main.lvl = Kit.Label(m, "Level");
            main.exp = Kit.Child<UIProgressBar>(m, "Exp");
            main.userName = Kit.Label(m, "Name");
            main.money = Kit.Label(m, "Coins");
            main.onlineFriends = Kit.Label(m, "Online Friends");

            Kit.Button(m, "Play", manager, "OpenAISelectionMenu");
            Kit.Button(m, "Play Online", main, "OpenLevelSelection");
            Kit.Button(m, "Invite Friend", main, "OpenFriendInvite");
            Kit.Button(m, "Tournament", manager, "OpenTournamentMenu");
            Kit.Button(m, "Store", main, "ShowStore");
            Kit.Button(m, "Leaderboards", boards, "ToggleShow");
            On(Kit.Button(m, "Settings"), () => manager.OpenSettingsMenu());
            UIButton bell = Kit.Button(m, "Notifications", notifications, "ShowHideNotificationMenu");
            UIButton menu = Kit.Button(m, "Menu", main, "ToggleCircleBar");
            // Both badge Count labels are handed over, one on the bell and one on the Menu button.
            main.newNotifications = new[] { Badge(bell), Badge(menu) };

            // The circle bar that Menu opens: scaled up and turned in by its tweens.
            GameObject circle = Kit.Child(m, "Circle");
            // The circle starts idle. When played, it grows from zero to full scale while turning
            // from -90 degrees to 0, both over 0.2 seconds.
            TweenScale scale = Tween<TweenScale>(circle, 0.2f);
            scale.from = Vector3.zero;
            scale.to = Vector3.one;
            TweenRotation turn = Tween<TweenRotation>(circle, 0.2f);
            turn.from = new Vector3(0, 0, -90);
            turn.to = Vector3.zero;
            main.CircleBar = circle;
            Kit.Button(circle, "Profile", main, "ShowProfile");
            Kit.Button(circle, "Friends", main, "ShowFriendMenu");
            Kit.Button(circle, "Social", main, "ShowSocialLeaderBoards");

            main.facebookLoginContainer = Kit.Child(m, "Facebook");
            Kit.Button(main.facebookLoginContainer, "Link", main, "LinkFacebook");

            // Connection state: a pulsing sprite with its label, and the "Canceled" mark for no connection.
            UISprite connection = Kit.Sprite(m, "Connection");
            // Once started, the connection sprite fades from 0 to 1 over one second. The
            // "Canceled" mark starts hidden.
            TweenAlpha pulse = Tween<TweenAlpha>(connection.gameObject, 1f);
            pulse.from = 0;
            pulse.to = 1;
            Kit.Label(connection.gameObject, "Status");
            Kit.Sprite(connection.gameObject, "Canceled").gameObject.SetActive(false);
            main.connectingObject = connection.gameObject;

            // The server's note slides in from above.
            GameObject note = Kit.Child(m, "Note");
            TweenPosition slide = Tween<TweenPosition>(note, 0.5f);
            // One assignment both places the note 400 above its rest position and makes that the
            // tween's start, so the tween slides it down to 0.
            slide.from = note.transform.localPosition = new Vector3(0, 400, 0);
            slide.to = Vector3.zero;
            Kit.Label(note, "Text");
            main.note = note;

            // The daily bonus is a hidden panel holding the three money labels and a Claim button
            // bound to ClaimDailyBonus.
            main.dailyBonus = Panel(m, "Daily Bonus");
            GameObject bonus = main.dailyBonus.gameObject;
            Kit.Child<UITexture>(bonus, "Blur");
            Kit.Label(bonus, "previousMoney");
            Kit.Label(bonus, "currentMoney");
            Kit.Label(bonus, "nextMoney");
            Kit.Button(bonus, "Claim", main, "ClaimDailyBonus");
        }

        /// <summary>A count on a button; the code fades the badge (the label's parent).</summary>
        static UILabel Badge(UIButton button)
        {
            UISprite badge = Kit.Sprite(button.gameObject, "Badge");
            // The badge starts invisible. Fading it changes the Count label's parent, not the
            // label.
            badge.alpha = 0;
            return Kit.Label(badge.gameObject, "Count");
        }

        static void Profile(NGUIProfileBehaviour profile, NGUIStoreBehaviour store)
        {
            GameObject p = profile.gameObject;
            // The labels keep the listed order, so index 0 is "Elo" and index 6 is "Tournament
            // Wins".
            profile.labels = new[] { "Elo", "Highest Elo", "Exp", "Name", "Coins", "Tournaments", "Tournament Wins" }
                .Select(name => Kit.Label(p, name).gameObject).ToArray();
            // Only the Level Bar gets a Level label. Wins and Losses each get a table of two
            // scores.
            profile.sliders = new[] { StatBar(p, "Level Bar", true), StatBar(p, "Wins", false), StatBar(p, "Losses", false) };
            profile.avatar = Kit.Sprite(p, "Avatar");
            profile.online = Kit.Sprite(p, "Online");
            profile.editButton = Kit.Button(p, "Edit Avatar", profile, "OpenAvatarStore").gameObject;
            // The Edit Name button calls the store's OpenChangeName, not a profile method.
            profile.editNameButton = Kit.Button(p, "Edit Name", store, "OpenChangeName").gameObject;
            profile.addFriend = Kit.Button(p, "Add Friend", profile, "AddFriend").gameObject;
            profile.removeFriend = Kit.Button(p, "Remove Friend", profile, "RemoveFriend").gameObject;
            Kit.Button(p, "Packs", profile, "OpenPacksStore");
            Kit.Button(p, "Back", profile, "PressBack");
        }

        /// <summary>A profile bar: its value, a percentage and either a level label or a table of two scores.</summary>
        static GameObject StatBar(GameObject parent, string name, bool level)
        {
            // For example, StatBar(p, "Wins", false) builds Wins (a UIProgressBar) with
            // Table/Score1, Table/Score2 and Percentage.
            GameObject bar = Kit.Child<UIProgressBar>(parent, name).gameObject;
            if (level) Kit.Label(bar, "Level");
            else
            {
                GameObject table = Kit.Child<UITable>(bar, "Table").gameObject;
                Kit.Label(table, "Score1");
                Kit.Label(table, "Score2");
            }
            Kit.Label(bar, "Percentage");
            return bar;
        }

        static void LevelSelection(NGUILevelSelectionBehaviour levels, MenuManager manager, ChoosingOpponent choosing)
        {
            GameObject l = levels.gameObject;
            levels.choosingOpponent = choosing;
            levels.bidLbl = Kit.Label(l, "Bid");
            levels.rewardLbl = Kit.Label(l, "Reward");
            levels.moneyLbl = Kit.Label(l, "Coins");
            // The levels are the scroll view's own children: it is the grid and centres on them.
            GameObject view = Kit.Child(l, "Scroll View");
            // Panel, scroll view, grid and centre-on-child share one object, so the level buttons
            // below are its direct children.
            view.AddComponent<UIPanel>();
            view.AddComponent<UIScrollView>();
            view.AddComponent<UIGrid>();
            view.AddComponent<UICenterOnChild>();
            // One button per entry of GameConstants.levels, named Level_0 upward. Each holds
            // LevelPic, Lock and a hidden Dots sprite.
            for (int i = 0; i < GameConstants.levels.Length; i++)
            {
                GameObject level = Kit.Button(view, "Level_" + i, levels, "SelectLevel").gameObject;
                Kit.Sprite(level, "LevelPic");
                Kit.Sprite(level, "Lock");
                Kit.Sprite(level, "Dots").gameObject.SetActive(false);
            }
            Kit.Button(l, "Prev", levels, "PressPrev");
            Kit.Button(l, "Next", levels, "PressNext");
            Kit.Button(l, "Back", manager, "OpenMainMenu");
            // The Invite panel starts at alpha 0 and holds only its Cancel button.
            levels.cancelPanel = Panel(l, "Invite");
            Kit.Button(levels.cancelPanel.gameObject, "Cancel", levels, "CancelInvite");
        }

        static void Settings(NGUISettingsBehaviour settings, MenuManager manager, NGUIMainBehaviour main)
        {
            GameObject s = settings.gameObject;
            settings.mainBehaviour = main;
            // A parallel pair of arrays: index i names tab i, its method and page i. Both arrays
            // must have the same length.
            string[] names = { "Settings", "Privacy", "Credits", "EULA", "About", "Contact" };
            string[] methods = { "ShowSettings", "ShowPrivacy", "ShowCredits", "ShowEula", "ShowAbout", "ShowContact" };
            GameObject tabs = Kit.Child(s, "Tabs"), pages = Kit.Child(s, "Pages");
            settings.ButtonControlsSelection = new GameObject[names.Length];
            settings.pages = new UIWidget[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                // Entry i is the "Selected" sprite's object under tab i, the marker the settings
                // behaviour can show for the current tab.
                settings.ButtonControlsSelection[i] = Kit.Sprite(Kit.Button(tabs, names[i], settings, methods[i]).gameObject, "Selected").gameObject;
                settings.pages[i] = Kit.Child<UIWidget>(pages, names[i]);
            }
            Kit.Button(s, "Back", manager, "OpenMainMenu");

            // pages[0] is the "Settings" page, because "Settings" comes first in names.
            GameObject page = settings.pages[0].gameObject;
            // Each slider change runs MusicSliderChanges and then SaveMusic, in that order.
            settings.musicSlider = Slider(page, "Music", settings, "MusicSliderChanges", "SaveMusic");
            settings.sfxSlider = Slider(page, "Effects", settings, "SFXSliderChanges", "SaveSFX");
            settings.blockFriendRequests = Kit.Child<UIToggle>(page, "Block Friend Requests");
            Kit.Bind(settings.blockFriendRequests.onChange, settings, "ChangeFriendBlock");
            settings.blockGiftRequests = Kit.Child<UIToggle>(page, "Block Gift Requests");
            Kit.Bind(settings.blockGiftRequests.onChange, settings, "ChangeGiftBlock");
            UIButton facebook = Kit.Button(page, "Facebook", settings, "ToggleFacebook");
            // The Localize component sits on the Facebook button's own Label child.
            settings.facebookLogX = Kit.Label(facebook.gameObject, "Label").gameObject.AddComponent<I2.Loc.Localize>();
            settings.uniqueIDLbl = Kit.Label(page, "Unique ID");

            // pages[5] is the "Contact" page, by its place in names. Reordering names would move
            // these fields.
            page = settings.pages[5].gameObject;
            settings.contactSubject = TextField(page, "Subject");
            settings.contactEmail = TextField(page, "Email");
            settings.contactMessage = TextField(page, "Message");
            Kit.Button(page, "Send", settings, "SubmitContact");
        }

        static UISlider Slider(GameObject parent, string name, MonoBehaviour target, params string[] methods)
        {
            UISlider slider = Kit.Child<UISlider>(parent, name);
            // The methods are bound in the order given, so they run in that order on every change.
            foreach (string method in methods) Kit.Bind(slider.onChange, target, method);
            return slider;
        }

        static UIInput TextField(GameObject parent, string name)
        {
            UIInput input = Kit.Child<UIInput>(parent, name);
            // The input's label field points at its "Text" child, where the typed value shows.
            input.label = Kit.Label(input.gameObject, "Text");
            return input;
        }

        static NGUIOutOfCoinsBehaviour OutOfCoins(GameObject root, MenuManager manager, NGUIFriendBehaviour friends)
        {
            // Every overlay starts as a panel at alpha 0 directly under UI Root.
            var outOfCoins = Overlay<NGUIOutOfCoinsBehaviour>(root, "Out Of Coins");
            GameObject o = outOfCoins.gameObject;
            outOfCoins.menuManager = manager;
            outOfCoins.friendBehaviour = friends;
            Kit.Child<UITexture>(o, "Blur");
            Kit.Button(o, "Watch Video", outOfCoins, "WatchVideo");
            Kit.Button(o, "Buy Coins", outOfCoins, "BuyCoins");
            Kit.Button(o, "Ask Friends", outOfCoins, "AskForHelp");
            Kit.Button(o, "Close", outOfCoins, "Hide");
            return outOfCoins;
        }

        static NGUISendGiftBehaviour SendGift(GameObject root)
        {
            var gift = Overlay<NGUISendGiftBehaviour>(root, "Send Gift");
            GameObject g = gift.gameObject;
            // Tagged "SendGiftMenu" so it can be found by tag. sendMenuGift is the overlay's own
            // panel made by Panel.
            g.tag = "SendGiftMenu";
            gift.sendMenuGift = g.GetComponent<UIPanel>();
            Kit.Child<UITexture>(g, "Blur");
            Kit.Sprite(g, "avatar");
            Kit.Label(g, "name");
            gift.totalMoneyLabel = Kit.Label(g, "Total");
            gift.moneyLabel = Kit.Label(g, "Amount");
            // Each slider change calls ChangeMoneyLabel on the gift behaviour.
            gift.uiSlider = Slider(g, "Slider", gift, "ChangeMoneyLabel");
            Kit.Button(g, "Send", gift, "SendGift");
            Kit.Button(g, "Close", gift, "HideSendGiftMenu");
            return gift;
        }

        static NGUIFriendBehaviour Friends(GameObject root, MenuManager manager, NGUISendGiftBehaviour gift)
        {
            var friends = Overlay<NGUIFriendBehaviour>(root, "Friends");
            GameObject f = friends.gameObject;
            friends.menuManager = manager;
            friends.sendGift = gift;
            friends.myCode = Kit.Label(f, "My Code");
            friends.addFriendPanel = Kit.Child<UIPanel>(f, "Add Friend");
            friends.myCode2 = Kit.Label(friends.addFriendPanel.gameObject, "My Code");
            UIInput code = TextField(friends.addFriendPanel.gameObject, "Code");
            // The lambda reads code.value when the button is clicked, so it sends whatever is
            // typed at that moment.
            On(Kit.Button(friends.addFriendPanel.gameObject, "Add"), () => friends.AddFriendWithCode(code.value));
            Kit.Button(f, "Close", friends, "Hide");

            // Rows sort by name: the code prefixes online ("0-"), offline ("1-") and asked ("9") friends.
            UIGrid grid = List(f, "Friends");
            // Alphabetic sorting orders rows by object name, so the prefixes described above
            // decide the order.
            grid.sorting = UIGrid.Sorting.Alphabetic;
            GameObject row = Row(grid.gameObject, "Friend");
            GameObject buttons = Kit.Child(row, "Buttons");
            // The "ask" button starts hidden, while gift, remove and invite start visible.
            Kit.Button(buttons, "ask").gameObject.SetActive(false);
            Kit.Button(buttons, "gift");
            Kit.Button(buttons, "remove");
            Kit.Button(buttons, "invite");
            friends.friendItem = row;
            return friends;
        }

        static NGUINotificationBehaviour Notifications(GameObject root, MenuManager manager, NGUIFriendBehaviour friends)
        {
            var notifications = Overlay<NGUINotificationBehaviour>(root, "Notifications");
            GameObject n = notifications.gameObject;
            // notificationMenu is the overlay's own alpha-0 panel.
            notifications.notificationMenu = n.GetComponent<UIPanel>();
            notifications.menuManager = manager;
            notifications.friendBehaviour = friends;
            Kit.Child<UITexture>(n, "Blur");
            Kit.Button(n, "Clear", notifications, "ClearNotifications");
            Kit.Button(n, "Close", notifications, "ShowHideNotificationMenu");
            GameObject row = Row(List(n, "Notifications").gameObject, "Notification");
            // The row can drag its scroll view. Its "Buttons" table is the place a row's buttons
            // can be laid out.
            row.AddComponent<UIDragScrollView>();
            Kit.Child<UITable>(row, "Buttons");
            notifications.notificationItem = row;

            // The two popups hang under UI Root, not inside the overlay, so they show without it.
            // Both start at alpha 0.
            notifications.notificationPopup = Panel(root, "Notification Popup");
            Kit.Label(notifications.notificationPopup.gameObject, "content");
            Kit.Button(notifications.notificationPopup.gameObject, "Skip", notifications, "SkipPopup");
            notifications.invitePopup = Panel(root, "Invite Popup");
            Kit.Label(notifications.invitePopup.gameObject, "content");
            Kit.Button(notifications.invitePopup.gameObject, "Accept", notifications, "Accept");
            Kit.Button(notifications.invitePopup.gameObject, "Reject", notifications, "Reject");
            return notifications;
        }

        static NGUILeaderboardsBehaviour Leaderboards(GameObject root, MenuManager manager)
        {
            var boards = Overlay<NGUILeaderboardsBehaviour>(root, "Leaderboards");
            GameObject b = boards.gameObject;
            boards.menuManager = manager;
            boards.leaderboardMenu = b.GetComponent<UIPanel>();
            Kit.Child<UITexture>(b, "Blur");
            GameObject view = Kit.Child(b, "Scroll View");
            view.AddComponent<UIPanel>();
            view.AddComponent<UIScrollView>();
            // The leaderboard rows stack vertically in a grid inside their own scroll view.
            boards.grid = Kit.Child<UIGrid>(view, "Grid");
            boards.grid.arrangement = UIGrid.Arrangement.Vertical;
            GameObject row = Kit.Child(boards.grid.gameObject, "Player");
            GameObject labels = Kit.Child(row, "labels");
            Kit.Label(labels, "Name");
            Kit.Label(labels, "Rank");
            Kit.Button(row, "avatar").gameObject.AddComponent<UISprite>();
            boards.leaderboardItem = row;
            // Around Me passes true and Top Players passes false to MyRankChanged.
            On(Kit.Button(b, "Around Me"), () => boards.MyRankChanged(true));
            On(Kit.Button(b, "Top Players"), () => boards.MyRankChanged(false));
            Kit.Button(b, "Close", boards, "ToggleShow");
            return boards;
        }

        /// <summary>The opponent reel: its tween ends the choice; the names shrink and fade off its centre.</summary>
        static ChoosingOpponent Choosing(GameObject root)
        {
            var choosing = Overlay<ChoosingOpponent>(root, "Choosing Opponent");
            GameObject reel = Kit.Child(choosing.gameObject, "Reel");
            // The reel's tween lasts two seconds and ends at y 500. Opponent 5, placed at -500
            // below, then sits at the reel parent's origin.
            choosing.positionTweener = Tween<TweenPosition>(reel, 2f);
            choosing.positionTweener.to = new Vector3(0, 500, 0);
            for (int i = 0; i < 6; i++)
            {
                UILabel name = Kit.Label(reel, "Opponent " + i);
                // The names go down the reel 100 apart, at 0, -100 and so on to -500.
                name.transform.localPosition = new Vector3(0, -100 * i, 0);
                ScrollingText scrolling = name.gameObject.AddComponent<ScrollingText>();
                // Both factors are set to 0.004.
                scrolling.shrinkFactor = scrolling.fadeFactor = 0.004f;
            }
            Kit.Label(choosing.gameObject, "Tip").gameObject.AddComponent<TipsBehaviour>();
            return choosing;
        }

        /// <summary>The change-name panel of the store (opened from the profile).</summary>
        static void ChangeName(GameObject root, NGUIStoreBehaviour store)
        {
            // The panel goes under UI Root, but its fields belong to the store.
            store.changeNameContainer = Kit.Child<UIPanel>(root, "Change Name");
            GameObject c = store.changeNameContainer.gameObject;
            store.changeNameInput = TextField(c, "Name");
            // The NGUIStorePurchaseBehaviour is looked up on the store's own object.
            NGUIStorePurchaseBehaviour purchase = store.GetComponent<NGUIStorePurchaseBehaviour>();
            UIButton ok = Kit.Button(c, "OK");
            // OK first hands the typed name to the purchase behaviour, then closes the panel
            // through the bound CloseChangeName.
            On(ok, () => purchase.ChangeName(store.changeNameInput.value));
            Kit.Bind(ok.onClick, store, "CloseChangeName");
            Kit.Button(c, "Cancel", store, "CloseChangeName");
            // Unlike the overlays, this panel is hidden by deactivating it, not by alpha.
            c.SetActive(false);
        }

        // ---- shapes used more than once ----

        /// <summary>A panel that starts hidden (alpha 0) and is shown by a fade.</summary>
        static UIPanel Panel(GameObject parent, string name)
        {
            UIPanel panel = Kit.Child<UIPanel>(parent, name);
            // Alpha 0 hides the panel while it stays active, so its scripts still run.
            panel.alpha = 0;
            return panel;
        }

        /// <summary>An overlay behaviour on its own hidden panel under UI Root.</summary>
        static T Overlay<T>(GameObject root, string name) where T : Component => Panel(root, name).gameObject.AddComponent<T>();

        /// <summary>A tween the code starts itself: idle until then.</summary>
        static T Tween<T>(GameObject go, float duration) where T : UITweener
        {
            T tween = go.AddComponent<T>();
            tween.duration = duration;
            // Disabled at creation, so the tween does not play until it is started.
            tween.enabled = false;
            return tween;
        }

        /// <summary>Scroller/Scroll View/name: the grid of a list panel.</summary>
        static UIGrid List(GameObject parent, string name)
        {
            // The list nests as Scroller/Scroll View/name, with a panel and scroll view on the
            // middle object. Rows stack vertically.
            GameObject view = Kit.Child(Kit.Child(parent, "Scroller"), "Scroll View");
            view.AddComponent<UIPanel>();
            view.AddComponent<UIScrollView>();
            UIGrid grid = Kit.Child<UIGrid>(view, name);
            grid.arrangement = UIGrid.Arrangement.Vertical;
            return grid;
        }

        /// <summary>A person's row template (hidden by its list): labels/Name, labels/Description, avatar, online dot.</summary>
        static GameObject Row(GameObject grid, string name)
        {
            GameObject row = Kit.Child(grid, name);
            GameObject labels = Kit.Child(row, "labels");
            Kit.Label(labels, "Name");
            Kit.Label(labels, "Description");
            Kit.Button(row, "avatar").gameObject.AddComponent<UISprite>();
            // The online dot starts red.
            Kit.Sprite(row, "online").color = Color.red;
            return row;
        }

        /// <summary>Adds a call to a button's onClick, for methods a scene binds with arguments.</summary>
        static void On(UIButton button, EventDelegate.Callback call) => button.onClick.Add(new EventDelegate(call));
    }
}
