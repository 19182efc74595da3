// The host's builder for GameScene: the table UI under UI Root (both table behaviours, the seats,
// timers, bubbles, bid, double and project panels, the round results, end screens, table of
// rounds, profile, gift and chat wheel), the game controller with its room manager, view and deck,
// and the prefabs it copies (card, hands, table row). Only what the scripts look up or bind. The
// other table game's match is in GameSceneTableGame.cs.
using System.Linq;
using UnityEngine;

namespace Host
{
    public static partial class GameScene
    {
        /// <summary>Seat order of the scripts' arrays (bubbles, timers, hand and table positions): SOUTH, WEST, NORTH, EAST.</summary>
        static readonly string[] Seats = { "South", "West", "North", "East" };
        static readonly Vector3[] SeatPlaces = { new Vector3(0, -300, 0), new Vector3(-450, 0, 0), new Vector3(0, 300, 0), new Vector3(450, 0, 0) };

        static GameObject cardPrefab, playerHandPrefab, computerHandPrefab, rowPrefab;

        /// <summary>The style atlases (by skill level), the card sets' atlases (by store index) and the prefabs the table copies.</summary>
        public static void RegisterResources()
        {
            for (int i = 0; i < GameConstants.levels.Length; i++)
                Engine.RegisterResource("GameStyles/GameStyle" + i, Engine.Prefab("GameStyle" + i).AddComponent<UIAtlas>().gameObject);
            for (int i = 0; i < KiiServer.PriceTable.Cards.Length; i++)
                Engine.RegisterResource("CardSets/" + i + "/CardsAtlas", Engine.Prefab("CardsAtlas" + i).AddComponent<UIAtlas>().gameObject);

            cardPrefab = Engine.Prefab("Card");
            cardPrefab.AddComponent<UISprite>();
            cardPrefab.AddComponent<BoxCollider>();
            cardPrefab.AddComponent<Card>();
            cardPrefab.AddComponent<PlayerCardController>();
            playerHandPrefab = Engine.Prefab("PlayerHand");
            playerHandPrefab.AddComponent<PlayerHandCards>();
            computerHandPrefab = Engine.Prefab("ComputerHand");
            computerHandPrefab.AddComponent<ComputerHandCards>();
            rowPrefab = Row(Engine.Prefab("Row"));
            Kit.Label(Kit.Child(rowPrefab, "Round Grid"), "1");
        }

        public static void Build()
        {
            GameObject root = Scenes.UIRoot();
            GameObject background = Kit.Child(null, "Background");
            background.tag = "UIBG";
            Kit.Sprite(background, "Felt").gameObject.tag = "GameStyleDependant";

            GameObject game = Kit.Child(root, "GameNGUI");
            var ai = game.AddComponent<AISceneNGUIBehaviour>();
            var net = game.AddComponent<NetworkSceneNGUIBehaviour>();
            ai.enabled = net.enabled = false;
            var proxy = game.AddComponent<NGuiBehaviourProxy>();

            GameObject score = Kit.Child(game, "Table");
            foreach (string name in new[] { "ScoreUs", "ScoreThem", "TotalUs", "TotalThem" }) Kit.Label(score, name, "0");
            Kit.Button(game, "Leave", proxy, "GoToMainMenuWithPrompting", "Leave");
            Kit.Button(game, "Rounds", proxy, "ShowTableNGUI", "Rounds");
            UILabel waiting = Kit.Label(game, "WaitingText", "Waiting for players");

            GameObject players = Kit.Child(game, "Players");
            var bubbles = new ChatBubble[4];
            var timers = new TurnTimer[4];
            for (int i = 0; i < 4; i++) Seat(players, i, proxy, out bubbles[i], out timers[i]);
            UISprite trump = Kit.Sprite(game, "Trump");
            trump.gameObject.SetActive(false);

            var handPlaces = new Transform[4];
            var tablePlaces = new Transform[5];
            GameObject hands = Kit.Child(game, "Hands"), tricks = Kit.Child(game, "Tricks");
            for (int i = 0; i < 4; i++)
            {
                handPlaces[i] = Kit.Child(hands, Seats[i]).transform;
                handPlaces[i].localPosition = SeatPlaces[i] * 0.8f;
                tablePlaces[i] = Kit.Child(tricks, Seats[i]).transform;
                tablePlaces[i].localPosition = SeatPlaces[i] * 0.25f;
            }
            tablePlaces[4] = Kit.Child(tricks, "Center").transform;

            UIWidget lastTrick = Kit.Child<UIWidget>(game, "LastTrick");
            GameObject lastCards = Kit.Child(lastTrick.gameObject, "Cards");
            foreach (string seat in Seats) Kit.Sprite(lastCards, seat);

            // Bid, double and project panels (shown by the scripts).
            GameObject takeCard = Hidden(game, "TakeBidCard");
            Kit.Sprite(takeCard, "Card");
            Kit.Button(takeCard, "Take", proxy, "TakeCard", "Take");
            Kit.Button(takeCard, "Pass", proxy, "PassCard", "Pass");
            Kit.Button(takeCard, "Sun", proxy, "Sun", "Sun");
            Kit.Button(takeCard, "Ashkel", proxy, "Ashkel", "Ashkel");
            GameObject takeColor = Hidden(game, "TakeBidColor");
            for (int i = 1; i <= 3; i++)
            {
                UIButton card = Kit.Button(takeColor, "Card" + i, proxy, "ChooseColor" + i);
                card.gameObject.AddComponent<UISprite>();
                Kit.Label(Kit.Child(card.gameObject, "Color" + i), "Label");
            }
            Kit.Button(takeColor, "Pass", proxy, "PassColor", "Pass");
            GameObject takeSuns = Hidden(game, "TakeBidSuns");
            Kit.Button(takeSuns, "Sun", proxy, "Sun", "Sun");
            Kit.Button(takeSuns, "Pass", proxy, "PassCard", "Pass");
            GameObject takeDouble = Hidden(game, "TakeBidDouble");
            Kit.Button(takeDouble, "Double", proxy, "Double", "Double");
            Kit.Button(takeDouble, "Pass", proxy, "PassDouble", "Pass");
            GameObject doubleOpened = Hidden(game, "TakeDoubleOpened");
            UILabel doubleText = Kit.Label(game, "DoubleText");
            doubleText.gameObject.SetActive(false);
            GameObject projects = Hidden(game, "Projects");
            // Every child has the slide-in tween that ShowProjects rewinds.
            foreach (string kind in new[] { "Sira", "50", "100", "400" })
            {
                UIButton toggle = Kit.Button(projects, kind, proxy, "Toggle" + kind, kind);
                Kit.Label(Kit.Child(toggle.gameObject, "Amount"), "Label", "0");
                Off<TweenPosition>(toggle.gameObject);
            }
            Off<TweenPosition>(Kit.Label(projects, "Number", "0/2").gameObject);

            // Screens over the table.
            UIPanel results = RoundResults(root);
            UIPanel win = EndScreen(root, "WinScreen", proxy, true);
            ai.newBotLabel = Kit.Label(win.gameObject, "NewBot");
            UIPanel loss = EndScreen(root, "LossScreen", proxy, false);
            GameObject table = TableOfRounds(root, proxy);
            InGameProfile profile = Profile(root);
            NGUISendGiftBehaviour gift = SendGift(root);
            ChatWheel(root);
            TableGame(root);

            foreach (NGuiBehaviour n in new NGuiBehaviour[] { ai, net })
            {
                n.gameNGui = game;
                n.tableNGui = table;
                n.takeBidCard = takeCard;
                n.takeBidColor = takeColor;
                n.takeBidSuns = takeSuns;
                n.takeBidDouble = takeDouble;
                n.takeDoubleOpened = doubleOpened;
                n.waitingText = waiting.gameObject;
                n.bubbles = bubbles;
                n.timers = timers;
                n.profilePopup = profile;
                n.playersContainer = players.transform;
                n.sendGift = gift;
                n.winningScreen = win;
                n.lossScreen = loss;
                n.roundResultScreen = results;
                n.lastTrick = lastTrick;
                n.trump = trump;
                n.doubleText = doubleText;
                n.projectsContainer = projects;
            }

            GameObject controllerObject = Kit.Child(null, "GameNetworkController");
            var controller = controllerObject.AddComponent<GameNetworkController>();
            controllerObject.AddComponent<GameNetworkManager>();
            controllerObject.AddComponent<PhotonView>();
            var deck = controllerObject.AddComponent<DeckBeloteStandard>();
            deck.cardPrefab = cardPrefab;
            controller.Deck = deck;
            controller.playerGameObject = playerHandPrefab;
            controller.computerGameObject = computerHandPrefab;
            controller.handCardsPositions = handPlaces;
            controller.tableCardsPositions = tablePlaces;
            controller.networkNguiBehaviour = net;
            controller.aiNguiBehaviour = ai;
        }

        /// <summary>A seat under Players ("Player South", ...): avatar (opens the profile), name, level, trump
        /// place, the project bubble, the chat bubble and the turn timer; the others also add friend and gift.</summary>
        static void Seat(GameObject players, int index, NGuiBehaviourProxy proxy, out ChatBubble bubble, out TurnTimer timer)
        {
            GameObject seat = Kit.Child(players, "Player " + Seats[index]);
            seat.transform.localPosition = SeatPlaces[index];
            Kit.Button(seat, "avatar", proxy, "ShowProfile").gameObject.AddComponent<UISprite>();
            UILabel name = Kit.Label(seat, "Name");
            UIWidget level = Kit.Child<UIWidget>(seat, "LevelContainer");
            Kit.Label(level.gameObject, "Level");
            Kit.Child(seat, "Trump");
            if (index > 0)
            {
                Kit.Label(seat, "Loading", "Loading");
                name.alpha = level.alpha = 0;
                Kit.Button(seat, "AddFriend", proxy, "AddFriend", "Add friend");
                Kit.Button(seat, "SendGift", proxy, "SendGift", "Gift");
            }

            // The project bubble fades in when shown and, as a timed popup, out again after its timeout.
            UIWidget projectBubble = Kit.Child<UIWidget>(Kit.Child(seat, "OverPanel"), "ProjectBubble");
            projectBubble.alpha = 0;
            TweenAlpha show = Off<TweenAlpha>(projectBubble.gameObject);
            show.from = 0;
            show.to = 1;
            show.duration = 0.15f;
            projectBubble.gameObject.AddComponent<TimedPopup>();
            GameObject projects = Kit.Child<UIWidget>(projectBubble.gameObject, "Projects").gameObject;
            for (int p = 1; p <= 2; p++)
            {
                GameObject project = Kit.Child<UIGrid>(projects, "Project" + p).gameObject;
                for (int c = 0; c < 4; c++) Kit.Sprite(project, "C" + c);
            }

            UISprite speech = Kit.Sprite(seat, "Bubble");
            speech.alpha = 0;
            Kit.Label(speech.gameObject, "Text");
            bubble = speech.gameObject.AddComponent<ChatBubble>();

            timer = Kit.Label(seat, "Timer").gameObject.AddComponent<TurnTimer>();
            TweenPosition countdown = Off<TweenPosition>(Kit.Child(timer.gameObject, "Bar"));
            countdown.to = new Vector3(-100, 0, 0);
            // The local seat's time running out plays for the player.
            if (index == 0) Kit.Bind(countdown.onFinished, proxy, "ForcePlay");
        }

        /// <summary>The round result screen: the two titles, rows 1-8 under "Row Grid" and row 9, and a close button
        /// that plays its fade back.</summary>
        static UIPanel RoundResults(GameObject root)
        {
            UIPanel panel = Panel(root, "RoundResults");
            GameObject content = Kit.Child(panel.gameObject, "TableContent");
            GameObject titles = Kit.Child(content, "Players");
            Kit.Label(titles, "Us");
            Kit.Label(titles, "Them");
            GameObject grid = Kit.Child(content, "Row Grid");
            for (int r = 1; r <= 8; r++) Row(Kit.Child(grid, "Row" + r));
            Row(Kit.Child(content, "Row9"));
            Kit.Button(panel.gameObject, "Close", Off<TweenAlpha>(panel.gameObject), "PlayReverse", "Close");
            return panel;
        }

        /// <summary>A win or loss screen: totals, name and avatar, the exp bar and the rewards (revealed by the
        /// network behaviour's tweens), rematch with its vote count, leave and share.</summary>
        static UIPanel EndScreen(GameObject root, string name, NGuiBehaviourProxy proxy, bool win)
        {
            UIPanel panel = Panel(root, name);
            GameObject screen = panel.gameObject;
            Kit.Child<UITexture>(screen, "Blur");
            if (win) Kit.Child<ParticleSystem>(screen, "Confetti");
            Kit.Label(screen, "name");
            Kit.Sprite(screen, "avatar");
            GameObject totals = Kit.Child(screen, "Table");
            Kit.Label(totals, "TotalUs");
            Kit.Label(totals, "TotalThem");

            GameObject exp = Reveal(screen, "ExpBox", 1, 0);
            Kit.Label(exp, "Level");
            Kit.Label(exp, "Percentage");
            Kit.Child<UIProgressBar>(exp, "ExpSlider");
            Kit.Label(exp, "exp");
            Kit.Child<ParticleSystem>(Kit.Child(exp, "Bg Exp"), "MagicDust");
            foreach (string reward in new[] { "money", "elo" })
            {
                GameObject box = Reveal(screen, reward == "money" ? "MoneyBox" : "EloBox", 0, 1);
                Kit.Label(box, reward);
                Kit.Child<ParticleSystem>(box, "MagicDust");
            }

            GameObject buttons = Kit.Child(screen, "Buttons");
            Kit.Label(Kit.Button(buttons, "Rematch", proxy, "Rematch", "Play again").gameObject, "RematchStatus");
            Kit.Button(buttons, "Leave", proxy, "GoToMainMenuWithoutPrompting", "Leave");
            Kit.Button(buttons, "Share", proxy, "Share", "Share");
            return panel;
        }

        /// <summary>A part of the end screen faded (from → to) and moved up by its own tweens, which the code starts.</summary>
        static GameObject Reveal(GameObject screen, string name, float from, float to)
        {
            UIWidget box = Kit.Child<UIWidget>(screen, name);
            box.alpha = from;
            TweenAlpha fade = Off<TweenAlpha>(box.gameObject);
            fade.from = from;
            fade.to = to;
            fade.duration = 0.5f;
            TweenPosition move = Off<TweenPosition>(box.gameObject);
            move.to = new Vector3(0, 40, 0);
            move.duration = 0.5f;
            return box.gameObject;
        }

        /// <summary>The table of rounds: the four players, the rows (TableContentScript copies the row prefab),
        /// the sum row, the chat blocker it switches when the table's fade ends, and a close button.</summary>
        static GameObject TableOfRounds(GameObject root, NGuiBehaviourProxy proxy)
        {
            UIPanel panel = Panel(root, "TableNGUI");
            TweenAlpha fade = Off<TweenAlpha>(panel.gameObject);
            fade.from = 0;
            fade.duration = 0.15f;
            GameObject content = Kit.Child(panel.gameObject, "TableContent");
            GameObject seats = Kit.Child(content, "Players");
            for (int i = 1; i <= 4; i++)
            {
                GameObject seat = Kit.Child(seats, "Player" + i);
                Kit.Sprite(Kit.Child(seat, "Mask"), "avatar");
                Kit.Label(seat, "Name");
            }
            UIGrid grid = Kit.Child<UIGrid>(content, "Rows");
            grid.arrangement = UIGrid.Arrangement.Vertical;
            grid.cellHeight = 75;
            var rows = grid.gameObject.AddComponent<TableContentScript>();
            rows.rowTemplate = rowPrefab;
            rows.sum = Row(Kit.Child(grid.gameObject, "Sum"));
            rows.sum.SetActive(false);
            rows.chatBlocker = Hidden(panel.gameObject, "ChatBlocker");
            Kit.Bind(fade.onFinished, rows, "ChangeChatBlocker");
            Kit.Button(panel.gameObject, "Close", proxy, "ShowGameNGUI", "Close");
            return panel.gameObject;
        }

        /// <summary>The in-game profile: labels 0-6, the exp, won and lost bars, the avatar and a close button.</summary>
        static InGameProfile Profile(GameObject root)
        {
            UIPanel panel = Panel(root, "Profile");
            GameObject popup = panel.gameObject;
            var profile = popup.AddComponent<InGameProfile>();
            profile.labels = new[] { "Elo", "HighestElo", "Exp", "Name", "Money", "Label5", "Label6" }
                .Select(n => Kit.Label(popup, n).gameObject).ToArray();
            profile.avatar = Kit.Sprite(popup, "avatar");
            profile.sliders = new[] { "ExpBar", "WonBar", "LostBar" }.Select(n =>
            {
                GameObject bar = Kit.Child(popup, n);
                if (n == "ExpBar") Kit.Label(bar, "Level");
                else
                {
                    GameObject scores = Kit.Child<UITable>(bar, "Table").gameObject;
                    Kit.Label(scores, "Score1");
                    Kit.Label(scores, "Score2");
                }
                Kit.Label(bar, "Percentage");
                Kit.Child<UIProgressBar>(bar, "Bar");
                return bar;
            }).ToArray();
            Kit.Button(popup, "Close", profile, "Hide", "Close");
            return profile;
        }

        /// <summary>The gift popup for another player (slider of the coins, send, close).</summary>
        static NGUISendGiftBehaviour SendGift(GameObject root)
        {
            UIPanel panel = Panel(root, "SendGift");
            GameObject popup = panel.gameObject;
            var gift = popup.AddComponent<NGUISendGiftBehaviour>();
            gift.sendMenuGift = panel;
            Kit.Child<UITexture>(popup, "Blur");
            Kit.Sprite(popup, "avatar");
            Kit.Label(popup, "name");
            gift.uiSlider = Kit.Child<UISlider>(popup, "Slider");
            gift.uiSlider.value = 0.1f;
            Kit.Bind(gift.uiSlider.onChange, gift, "ChangeMoneyLabel");
            gift.moneyLabel = Kit.Label(popup, "Money");
            gift.totalMoneyLabel = Kit.Label(popup, "TotalMoney");
            Kit.Button(popup, "Send", gift, "SendGift", "Send");
            Kit.Button(popup, "Close", gift, "HideSendGiftMenu", "Close");
            return gift;
        }

        /// <summary>The chat wheel under UI Root (beside the camera): Container with Center, Middle (Pack_N, each with
        /// BuyIt), Outer (Chat_0..7) and Selection. A tap on a pack selects it, a tap on a chat picks and releases it
        /// (NGUI's hover over and out), which sends it.</summary>
        static void ChatWheel(GameObject root)
        {
            var chat = Kit.Child<GameChatBehaviour>(root, "Chat");
            GameObject container = Kit.Child<UIWidget>(chat.gameObject, "Container").gameObject;
            Kit.Child(container, "Center");
            GameObject middle = Kit.Child(container, "Middle");
            GameObject outer = Kit.Sprite(container, "Outer").gameObject;
            Kit.Sprite(container, "Selection");
            for (int i = 0; i < KiiServer.PriceTable.Chats.Length; i++)
            {
                UIButton pack = Kit.Button(middle, "Pack_" + i);
                pack.gameObject.AddComponent<UISprite>();
                Kit.Child(pack.gameObject, "BuyIt");
                pack.onClick.Add(new EventDelegate(() => chat.PackSelected(pack.transform)));
            }
            for (int i = 0; i < 8; i++)
            {
                UIButton line = Kit.Button(outer, "Chat_" + i);
                line.gameObject.AddComponent<UILabel>();
                line.onClick.Add(new EventDelegate(() => chat.ChatSelected(line.transform)));
                line.onClick.Add(new EventDelegate(() => chat.ChatDeSelected(line.transform)));
            }
        }

        /// <summary>A score row: Grid with team1 and team2.</summary>
        static GameObject Row(GameObject row)
        {
            GameObject grid = Kit.Child(row, "Grid");
            Kit.Label(grid, "team1");
            Kit.Label(grid, "team2");
            return row;
        }

        /// <summary>A hidden panel (alpha 0) that the code fades in.</summary>
        static UIPanel Panel(GameObject parent, string name)
        {
            UIPanel panel = Kit.Child<UIPanel>(parent, name);
            panel.alpha = 0;
            return panel;
        }

        static GameObject Hidden(GameObject parent, string name)
        {
            GameObject go = Kit.Child(parent, name);
            go.SetActive(false);
            return go;
        }

        /// <summary>A tween that the code starts itself (stopped until then).</summary>
        static T Off<T>(GameObject go) where T : UITweener
        {
            T tween = go.AddComponent<T>();
            tween.enabled = false;
            return tween;
        }

        /// <summary>A button running an action, as a scene's tween or activation binding does.</summary>
        static void On(GameObject parent, string name, EventDelegate.Callback action) =>
            Kit.Button(parent, name, label: name).onClick.Add(new EventDelegate(action));
    }
}
