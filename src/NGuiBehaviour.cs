/*
 * Drives the in-game NGUI layer of a four-seat card game. It shows seat info, bid and double
 * menus, chat bubbles, turn timers, the trump marker, the last trick, project bubbles, round
 * results and the win or loss screens. Button handlers forward the player's choices to
 * GameNetworkController.networkInstance and then hide the bid menus with HideMenus. Seats are
 * mapped to array slots by PositionToIndex and to child objects named "Player " plus the
 * capitalised seat name. The project counters and previousTotal are shared between the project
 * toggles and SetProjectValue. Round-result labels are looked up once and cached for later calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ArabicSupport;
using UnityStandardAssets.ImageEffects;
using I2.Loc;

public abstract class NGuiBehaviour : MonoBehaviour
{
    /// <summary>
    /// Fade time in seconds for the table overlay; ChangeLastTrick fades the last-trick panel in
    /// over three times this value (0.45 s at the default).
    /// </summary>
    public float fadeDuration = 0.15f;
    public GameObject gameNGui;
    public GameObject tableNGui;
    public GameObject takeBidCard;
    public GameObject takeBidColor;
    public GameObject takeBidSuns;
    public GameObject takeBidDouble;
    public GameObject takeDoubleOpened;
    public GameObject waitingText;
    /// <summary>
    /// Indexed through PositionToIndex, so the array must be ordered South, West, North, East.
    /// </summary>
    public ChatBubble[] bubbles;
    /// <summary>
    /// Indexed the same way as bubbles: South, West, North, East.
    /// </summary>
    public TurnTimer[] timers;
    public InGameProfile profilePopup;
    public Transform playersContainer;
    public NGUISendGiftBehaviour sendGift;
    public UIPanel winningScreen;
    public UIPanel lossScreen;
    public UIPanel roundResultScreen;
    public UIWidget lastTrick;
    public UISprite trump;
    public UILabel doubleText;
    public GameObject projectsContainer;

    /// <summary>
    /// Filled by ShowBidColor with the three suits other than the bid card's suit, then read by
    /// ChooseColor1 to ChooseColor3. It stays null until ShowBidColor has run.
    /// </summary>
    protected CardColor[] bidColors;
    /// <summary>
    /// Card sprites inside lastTrick's "Cards" child, in the order returned by
    /// GetOrderedComponentsInChildren; ChangeLastTrick pairs them by index with the last table's
    /// cards.
    /// </summary>
    protected UISprite[] lastTrickCards;

    /// <summary>
    /// Set while a quit confirmation prompt is open, so repeated Escape presses or clicks do not
    /// open further prompts.
    /// </summary>
    private bool awaitingConfirmation = false;

    /// <summary>
    /// Project counters used by the toggles: Sira, 50 and 100 cycle 0, 1, 2, 0, while 400 cycles 0,
    /// 1, 0.
    /// </summary>
    private int numSira = 0;
    private int num50 = 0;
    private int num100 = 0;
    private int num400 = 0;
    /// <summary>
    /// Sum of the four counters after the last SetProjectValue call. It lets the label colours
    /// change only when the total crosses the limit of 2.
    /// </summary>
    private int previousTotal = 0;

    /// <summary>
    /// Round-result labels are null until the first ShowRoundResults call finds and caches them.
    /// </summary>
    private UILabel ourTitle;
    private UILabel theirTitle;
    private UILabel ourPointsLabel;
    private UILabel theirPointsLabel;
    private UILabel ourGroundLabel;
    private UILabel theirGroundLabel;
    private UILabel ourRoundedLabel;
    private UILabel theirRoundedLabel;
    private UILabel ourSumLabel;
    private UILabel theirSumLabel;

    /// <summary>
    /// Five project rows per team (Row3 to Row7 of the result table), filled by ShowRoundResults.
    /// </summary>
    private UILabel[] ourProjectLabels;
    private UILabel[] theirProjectLabels;

    public abstract void ShowProfile();
    public abstract void AddFriend();
    public abstract void SendGift();

    /// <summary>
    /// Reskins every sprite tagged "GameStyleDependant" under this object's root and under the
    /// object tagged "UIBG", inactive ones included. It uses the atlas "GameStyles/GameStyle" plus
    /// the current skill level. It also starts the last-trick panel fully transparent.
    /// </summary>
    protected virtual void Awake()
    {
        List<UISprite> uiSprites = new List<UISprite>();
        // The true argument includes inactive children, so hidden panels are reskinned too.
        transform.root.GetComponentsInChildren<UISprite>(true, uiSprites);
        uiSprites.AddRange(GameObject.FindWithTag("UIBG").transform.GetComponentsInChildren<UISprite>(true));

        UIAtlas atlas = Resources.Load<UIAtlas>("GameStyles/GameStyle" + GlobalGameObject.game.skillLevel);

        foreach (UISprite sprite in uiSprites)
        {
            if (sprite.CompareTag("GameStyleDependant"))
            {
                sprite.GetComponent<UISprite>().atlas = atlas;
            }
        }

        // Hidden until the first trick ends; ChangeLastTrick fades it in once its alpha is below
        // 0.5.
        lastTrick.alpha = 0;
        lastTrickCards = lastTrick.transform.Find("Cards").GetOrderedComponentsInChildren<UISprite>();
    }

    /// <summary>
    /// Fills the local player's seat and the avatar and name on both result screens from the global
    /// game state. Runs after Awake, so the atlas swap is already done.
    /// </summary>
    protected virtual void Start()
    {
        SetPlayerInfo(HandCardPosition.SOUTH, GlobalGameObject.game.storeManager.AvatarIndex, GlobalGameObject.game.userName, GlobalGameObject.game.experienceManager.Level);

        winningScreen.transform.FindDeepChild("name").GetComponent<UILabel>().text = GlobalGameObject.game.userName;
        winningScreen.transform.FindDeepChild("avatar").GetComponent<UISprite>().spriteName = "avatar" + GlobalGameObject.game.storeManager.AvatarIndex;

        lossScreen.transform.FindDeepChild("name").GetComponent<UILabel>().text = GlobalGameObject.game.userName;
        lossScreen.transform.FindDeepChild("avatar").GetComponent<UISprite>().spriteName = "avatar" + GlobalGameObject.game.storeManager.AvatarIndex;
    }

    /// <summary>
    /// Sets the final totals, then waits for GenerateBlur to capture a blurred texture before
    /// fading the screen in. The screen and the confetti therefore appear only once the capture
    /// callback runs.
    /// </summary>
    public virtual void ShowWinningScreen(int ourScore, int theirScore, int moneyWon)
    {
        SoundManager.PlaySFX("Win");

        Transform table = winningScreen.transform.Find("Table");
        table.Find("TotalUs").GetComponent<UILabel>().text = "" + ourScore;
        table.Find("TotalThem").GetComponent<UILabel>().text = "" +theirScore;

        GlobalGameObject.game.GetComponent<GenerateBlur>().Capture((Texture tex) =>
        {
            winningScreen.transform.Find("Blur").GetComponent<UITexture>().mainTexture = tex;
            TweenAlpha.Begin(winningScreen.gameObject, 0.15f, 1);
            winningScreen.transform.Find("Confetti").GetComponent<ParticleSystem>().Play();
        });
    }
    /// <summary>
    /// Same flow as ShowWinningScreen with the loss sound and no confetti.
    /// </summary>
    public virtual void ShowLossScreen(int ourScore, int theirScore, int moneyLost)
    {
        SoundManager.PlaySFX("Lose");
        
        Transform table = lossScreen.transform.Find("Table");
        table.Find("TotalUs").GetComponent<UILabel>().text = "" + ourScore;
        table.Find("TotalThem").GetComponent<UILabel>().text = "" +theirScore;

        GlobalGameObject.game.GetComponent<GenerateBlur>().Capture((Texture tex) =>
        {
            lossScreen.transform.Find("Blur").GetComponent<UITexture>().mainTexture = tex;
            TweenAlpha.Begin(lossScreen.gameObject, 0.15f, 1);
        });
    }

    public void Share()
    {
        GlobalGameObject.game.fbManager.ShareScreen("", "");
    }

    /// <summary>
    /// Builds the seat container name from the enum text: SOUTH gives 'S' plus "outh", so "Player
    /// South". It then updates that seat and the matching avatar on the score table.
    /// </summary>
    public virtual void SetPlayerInfo(HandCardPosition pos, int avatarIndex, string name, int level)
    {
        Transform playerContainer = playersContainer.FindChild("Player " + pos.ToString()[0] + pos.ToString().ToLower().Substring(1));

        playerContainer.FindDeepChild("avatar").GetComponent<UISprite>().spriteName = "avatar" + avatarIndex;
        playerContainer.FindDeepChild("Name").GetComponent<UILabel>().text = name;
        playerContainer.FindDeepChild("Level").GetComponent<UILabel>().text = level + "";

        string tableAvatarPath = "";

        // Table rows are numbered differently from the enum: SOUTH is Player1, NORTH Player2, WEST
        // Player3 and EAST Player4.
        switch (pos)
        {
            case HandCardPosition.WEST:
                tableAvatarPath = "TableContent/Players/Player3/";
                break;
            case HandCardPosition.NORTH:
                tableAvatarPath = "TableContent/Players/Player2/";
                break;
            case HandCardPosition.EAST:
                tableAvatarPath = "TableContent/Players/Player4/";
                break;
            case HandCardPosition.SOUTH:
                tableAvatarPath = "TableContent/Players/Player1/";
                break;
        }

        tableNGui.transform.Find(tableAvatarPath + "Mask/avatar").GetComponent<UISprite>().spriteName = "avatar" + avatarIndex;
        tableNGui.transform.Find(tableAvatarPath + "Name").GetComponent<UILabel>().text = name;
    }

    /// <summary>
    /// Fades the score table in, refreshes its rows so they show current data, and reports the
    /// opening to analytics.
    /// </summary>
    public virtual void ShowTableNGUI()
    {
        TweenAlpha.Begin(tableNGui, fadeDuration, 1f);
        tableNGui.GetComponentInChildren<TableContentScript>().ReloadRows();
        GlobalGameObject.game.analyticsManager.OpenedTable();
    }

    /// <summary>
    /// Only fades the table overlay out; the game view stays underneath the whole time.
    /// </summary>
    public void ShowGameNGUI()
    {
        TweenAlpha.Begin(tableNGui, fadeDuration, 0f);
    }

    public void GoToMainMenuWithoutPrompting()
    {
        GoToMainMenu(false);
    }

    public void GoToMainMenuWithPrompting()
    {
        GoToMainMenu(true);
    }

    /// <summary>
    /// With prompt false it loads the menu scene at once. Otherwise it opens a single confirmation
    /// prompt and clears the waiting flag in the callback whatever the answer is, so a cancelled
    /// prompt can be reopened.
    /// </summary>
    public void GoToMainMenu(bool prompt = true)
    {
        if (!prompt)
        {
            GlobalGameObject.game.LoadScene("MenuScene");
        }
        else
        {
            // A prompt is already open, so this call does nothing.
            if (awaitingConfirmation)
            {
                return;
            }
            
            awaitingConfirmation = true;
            
            GlobalGameObject.game.PromptForConfirmation((bool confirmed) =>
                {
                    awaitingConfirmation = false;

                    if (confirmed)
                    {
                        GlobalGameObject.game.LoadScene("MenuScene");
                    }
                }, "You will lose the game.Are you sure you want to exit?");
        }
    }

    /// <summary>
    /// Hides the last trick, resets scores and starts a new game over the network, then fades both
    /// end screens out.
    /// </summary>
    public virtual void Rematch()
    {
        TweenAlpha.Begin(lastTrick.gameObject, 0.15f, 0);

        GameNetworkController.networkInstance.ResetScores();
        GameNetworkController.networkInstance.startGame();

        TweenAlpha.Begin(winningScreen.gameObject, 0.15f, 0);
        TweenAlpha.Begin(lossScreen.gameObject, 0.15f, 0);
    }

    /// <summary>
    /// lastTable must hold at least as many cards as lastTrickCards, since each slot i reads
    /// lastTable[i]. Sprite names are built as Symbol-Text.
    /// </summary>
    public void ChangeLastTrick(CardDef[] lastTable)
    {
        // Only fades in when the panel is mostly hidden, so a visible panel is not restarted on
        // each trick.
        if (lastTrick.alpha < 0.5f)
        {
            TweenAlpha.Begin(lastTrick.gameObject, fadeDuration * 3, 1);
        }

        for (int i = 0; i < lastTrickCards.Length; i++)
        {
            ChangeSingleTrickCard(lastTrickCards[i], lastTable[i].Symbol + "-" + lastTable[i].Text);
        }
    }

    /// <summary>
    /// Fades the card out over 0.15 s, swaps the sprite while it is invisible, then fades it back
    /// in, so the face change is never seen mid-fade.
    /// </summary>
    private void ChangeSingleTrickCard(UISprite card, string spriteName)
    {
        TweenAlpha.Begin(card.gameObject, 0.15f, 0).SetOnFinished(
            () =>
            {
                card.spriteName = spriteName;
                TweenAlpha.Begin(card.gameObject, 0.15f, 1).SetOnFinished(
                    () => { }
                );
            }
        );
    }

    /// <summary>
    /// Shows the bid card menu with the model's current bid card. The Ashkel button is shown only
    /// when showAshkel is true.
    /// </summary>
    public void ShowBidCard(bool showAshkel)
    {
        takeBidCard.SetActive(true);
        takeBidCard.transform.Find("Card").GetComponent<UISprite>().spriteName = GameNetworkController.networkInstance.model.BidCard.Def.Symbol + "-" + GameNetworkController.networkInstance.model.BidCard.Def.Text;
        takeBidCard.transform.Find("Ashkel").gameObject.SetActive(showAshkel);
    }
    /// <summary>
    /// Offers the three suits other than the bid card's suit. For example, with a CLUB bid card the
    /// three remaining non-NONE suits fill bidColors[0..2] in enum order. Each button shows that
    /// suit's 7 sprite and its localized name.
    /// </summary>
    public void ShowBidColor()
    {
        bidColors = new CardColor[3];

        takeBidColor.SetActive(true);

        int index = 0;

        CardColor bidCardColor = GameNetworkController.networkInstance.model.BidCard.Color;

        // Relies on the enum having exactly three values besides the bid suit and NONE; more would
        // overrun the three-slot array.
        foreach (CardColor c in Enum.GetValues(typeof(CardColor)))
        {
            if (c != bidCardColor && c != CardColor.NONE)
            {
                bidColors[index] = c;
                index++;
            }
        }

        for (int i = 1; i <= 3; i++)
        {
            // Turns an enum name such as "CLUB" into "Club", giving the sprite name "Club-7".
            string suitPrefix = bidColors[i - 1].ToString()[0] + bidColors[i - 1].ToString().Substring(1).ToLower();

            takeBidColor.transform.Find("Card" + i).GetComponent<UISprite>().spriteName = suitPrefix + "-7";
            takeBidColor.transform.Find("Card" + i + "/Color" + i).GetChild(0).GetComponent<UILabel>().text = ArabicFixer.Fix(LocalizationManager.GetTermTranslation(bidColors[i - 1].ToString()));
        }
    }
    public void ShowSunRound()
    {
        takeBidSuns.SetActive(true);
    }
    public void ShowDoubleOpened()
    {
        takeDoubleOpened.SetActive(true);
    }
    /// <summary>
    /// Closes every bid and double menu and the double text. Every choice handler below calls it
    /// after sending its choice.
    /// </summary>
    public void HideMenus()
    {
        takeBidCard.SetActive(false);
        takeBidColor.SetActive(false);
        takeBidSuns.SetActive(false);
        takeDoubleOpened.SetActive(false);
        takeBidDouble.SetActive(false);
        doubleText.gameObject.SetActive(false);
    }
    public void TakeCard()
    {
        GameNetworkController.networkInstance.TakeBidCard(true);
    }
    public void PassCard()
    {
        GameNetworkController.networkInstance.TakeBidCard(false);
    }
    /// <summary>
    /// Passing on a sun round uses the same network call as passing on the bid card.
    /// </summary>
    public void PassSun()
    {
        GameNetworkController.networkInstance.TakeBidCard(false);
    }
    public void Sun()
    {
        GameNetworkController.networkInstance.Sun();
        HideMenus();
    }
    public void Ashkel()
    {
        GameNetworkController.networkInstance.Ashkel();
        HideMenus();
    }
    public void ChooseColor1()
    {
        GameNetworkController.networkInstance.TakeBidColor((byte)bidColors[0]);
        HideMenus();
    }
    public void ChooseColor2()
    {
        GameNetworkController.networkInstance.TakeBidColor((byte)bidColors[1]);
        HideMenus();
    }
    public void ChooseColor3()
    {
        GameNetworkController.networkInstance.TakeBidColor((byte)bidColors[2]);
        HideMenus();
    }
    public void PassColor()
    {
        // NONE is sent for passing, in place of a suit byte taken from bidColors.
        GameNetworkController.networkInstance.TakeBidColor((byte)CardColor.NONE);
        HideMenus();
    }


    protected void HideAllBubbles()
    {
        foreach (ChatBubble bubble in bubbles)
        {
            bubble.Hide();
        }
    }

    /// <summary>
    /// Preset chats with an index of 8 or more are ignored. Pack 6 with index 0 or 1 plays the
    /// "BeloteRebelote" sound instead of the normal chat sound.
    /// </summary>
    public virtual void ShowBubble(HandCardPosition pos, int selectedPack, int chatToSend)
    {
        if (chatToSend < 8)
        {
            bubbles[PositionToIndex(pos)].Show(GameConstants.ChatValues(selectedPack, chatToSend));
            if (selectedPack == 6 && chatToSend <= 1)
            {
                SoundManager.PlaySFX("BeloteRebelote");
            }
            else
            {
                SoundManager.PlaySFX("Chat");
            }
        }
    }
    /// <summary>
    /// Shows free text in the seat's bubble with the normal chat sound.
    /// </summary>
    public virtual void ShowBubble(HandCardPosition pos, String str)
    {
        bubbles[PositionToIndex(pos)].Show(str);
        SoundManager.PlaySFX("Chat");
    }

    /// <summary>
    /// A null customTime is passed straight to TurnTimer.Begin.
    /// </summary>
    public void StartTimer(HandCardPosition pos, int? customTime = null)
    {
        timers[PositionToIndex(pos)].Begin(customTime);
    }

    public void StopTimer(HandCardPosition pos)
    {
        timers[PositionToIndex(pos)].Stop();
    }

    public virtual void ForcePlay()
    {
        GameNetworkController.networkInstance.ForcePlay();
    }

    /// <summary>
    /// Maps seats to slots in bubbles and timers: SOUTH 0, WEST 1, NORTH 2, EAST 3. Any other value
    /// returns 0.
    /// </summary>
    protected int PositionToIndex(HandCardPosition pos)
    {
        switch (pos)
        {
            case HandCardPosition.SOUTH:
                return 0;
            case HandCardPosition.WEST:
                return 1;
            case HandCardPosition.NORTH:
                return 2;
            case HandCardPosition.EAST:
                return 3;
        }

        return 0;
    }

    /// <summary>
    /// Walks up from the collider the UI camera last hit, at most eleven steps, until it reaches a
    /// transform whose parent is named "Players". It then parses the second word of that name
    /// case-insensitively; for example, "Player West" gives WEST.
    /// </summary>
    protected HandCardPosition GetClickedPlayer()
    {
        int maxAncestors = 10;

        Transform clicked = UICamera.lastHit.collider.transform;

        for (int i = maxAncestors; i >= 0; i--)
        {
            if (clicked.parent.name == "Players")
            {
                break;
            }

            clicked = clicked.parent;
        }

        string[] splitName = clicked.name.Split(' ');
        
        return (HandCardPosition) Enum.Parse(typeof(HandCardPosition), splitName[1], true);
    }

    /// <summary>
    /// "None" hides the marker, "Sun" uses the sprite "Sun", and any other shape uses "Trump" plus
    /// the shape, for example "TrumpClub". The marker is then moved to the taker's "Trump" anchor
    /// even when it is hidden.
    /// </summary>
    public void SetTrump(string shape, HandCardPosition takerPos)
    {
        if (shape == "None")
        {
            trump.gameObject.SetActive(false);
        }
        else
        {
            if (shape == "Sun")
            {
                trump.spriteName = shape;
                trump.gameObject.SetActive(true);
            }
            else
            {
                trump.spriteName = "Trump" + shape;
                trump.gameObject.SetActive(true);
            }
        }

        switch (takerPos)
        {
            case HandCardPosition.SOUTH:
                trump.transform.position = playersContainer.FindChild("Player South").FindChild("Trump").position;
                break;
            case HandCardPosition.WEST:
                trump.transform.position = playersContainer.FindChild("Player West").FindChild("Trump").position;
                break;
            case HandCardPosition.NORTH:
                trump.transform.position = playersContainer.FindChild("Player North").FindChild("Trump").position;
                break;
            case HandCardPosition.EAST:
                trump.transform.position = playersContainer.FindChild("Player East").FindChild("Trump").position;
                break;
                
        }
    }

    /// <summary>
    /// Returns a fixed profile for each difficulty from 0 to 9; any other value gives an all-zero
    /// profile with avatar 100. Avatar indices run from 100 to 109 in step with diff.
    /// </summary>
    public GameProfileData GetAiProfile(int diff)
    {
        int lastRank;
        int highestRank;
        int money;
        int avatarIndex;
        int totalExp;
        int noGames;
        int gamesWon;
        int elo;
        int highestElo;
        string name;

        switch (diff)
        {
            case 0:
                lastRank = 999999;
                highestRank = 999998;
                elo = 0;
                name = "Eggsboto";
                money = 0;
                avatarIndex = 100;
                totalExp = 10000;
                noGames = 0;
                gamesWon = 0;
                highestElo = 0;
                break;
            case 1:
                lastRank = 90000;
                highestRank = 76577;
                elo = 235;
                name = "Dodaboto";
                money = 370;
                avatarIndex = 101;
                totalExp = 1000;
                noGames = 200;
                gamesWon = 15;
                highestElo = 15;
                break;
            case 2:
                lastRank = 42580;
                highestRank = 41111;
                elo = 1000;
                name = "Octoboto";
                money = 833;
                avatarIndex = 102;
                totalExp = 2000;
                noGames = 872;
                gamesWon = 25;
                highestElo = 25;
                break;
            case 3:
                lastRank = 13880;
                highestRank = 13000;
                elo = 1450;
                name = "Thingoboto";
                money = 1200;
                avatarIndex = 103;
                totalExp = 3000;
                noGames = 1400;
                gamesWon = 30;
                highestElo = 30;
                break;
            case 4:
                lastRank = 10330;
                highestRank = 10331;
                elo = 2300;
                name = "Batboto";
                money = 2015;
                avatarIndex = 104;
                totalExp = 3500;
                noGames = 1700;
                gamesWon = 45;
                highestElo = 45;
                break;
            case 5:
                lastRank = 8001;
                highestRank = 8000;
                elo = 3300;
                name = "Evoboto";
                money = 3020;
                avatarIndex = 105;
                totalExp = 5500;
                noGames = 4500;
                gamesWon = 80;
                highestElo = 80;
                break;
            case 6:
                lastRank = 1201;
                highestRank = 1191;
                elo = 5700;
                name = "Evilboto";
                money = 5000;
                avatarIndex = 106;
                totalExp = 6001;
                noGames = 6001;
                gamesWon = 130;
                highestElo = 130;
                break;
            case 7:
                lastRank = 711;
                highestRank = 710;
                elo = 8750;
                name = "Megaboto";
                money = 9999;
                avatarIndex = 107;
                totalExp = 7800;
                noGames = 8000;
                gamesWon = 250;
                highestElo = 250;
                break;
            case 8:
                lastRank = 109;
                highestRank = 59;
                elo = 10000;
                name = "Eliteboto";
                money = 99999;
                avatarIndex = 108;
                totalExp = 10000;
                noGames = 9000;
                gamesWon = 530;
                highestElo = 530;
                break;
            case 9:
                lastRank = 1;
                highestRank = 1;
                elo = 10000;
                name = "Ultiboto";
                money = 9999999;
                avatarIndex = 109;
                totalExp = 90000;
                noGames = 90000;
                gamesWon = 930;
                highestElo = 930;
                break;
            default:
                name = "Unknownoboto";
                money = lastRank = noGames = highestRank = gamesWon = totalExp = elo = highestElo = 0;
                avatarIndex = 100;
                break;
        }

        return new GameProfileData(lastRank, highestRank, name, money, avatarIndex, totalExp, noGames, gamesWon, elo, highestElo);
    }

    /// <summary>
    /// Plain value holder for a profile; the constructor takes name as the third argument, unlike
    /// the field order.
    /// </summary>
    public struct GameProfileData {
        public int lastRank, highestRank, money, avatarIndex, totalExp, noGames, gamesWon, elo, highestElo;
        public string name;

        public GameProfileData(int lastRank, int highestRank, string name, int money, int avatarIndex, int totalExp, int noGames, int gamesWon, int elo, int highestElo)
        {
            this.lastRank = lastRank;
            this.highestRank = highestRank;
            this.name = name;
            this.money = money;
            this.avatarIndex = avatarIndex;
            this.totalExp = totalExp;
            this.noGames = noGames;
            this.gamesWon = gamesWon;
            this.elo = elo;
            this.highestElo = highestElo;
        }
    }

    /// <summary>
    /// Escape closes the score table when it is at all visible; otherwise it asks before leaving
    /// for the menu. X and C show one or two sample three-card Sira projects over the west seat,
    /// and Z shows the double menu with factor 2.
    /// </summary>
    protected virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (tableNGui.GetComponent<UIPanel>().alpha > 0)
            {
                ShowGameNGUI();
            }
            else
            {
                GoToMainMenu();
            }
        }
        if (Input.GetKeyDown(KeyCode.X))
        {
            ShowProjects(HandCardPosition.WEST, new Project(ProjectType.Sira, new List<CardModel>(
                new CardModel[]
                {
                    new CardModel(CardColor.CLUB, CardValue.TEN, new CardDef(null, null, "8", "Club")),
                    new CardModel(CardColor.CLUB, CardValue.JACK, new CardDef(null, null, "8", "Club")),
                    new CardModel(CardColor.CLUB, CardValue.QUEEN, new CardDef(null, null, "8", "Club")),
                }
            )));
        }
        if (Input.GetKeyDown(KeyCode.Z))
        {
            ShowDouble(2);
        }
        if (Input.GetKeyDown(KeyCode.C))
        {
            ShowProjects(
                HandCardPosition.WEST, 
                new Project(ProjectType.Sira, new List<CardModel>(
                      new CardModel[]
                      {
                        new CardModel(CardColor.CLUB, CardValue.TEN, new CardDef(null, null, "8", "Club")),
                        new CardModel(CardColor.CLUB, CardValue.JACK, new CardDef(null, null, "8", "Club")),
                        new CardModel(CardColor.CLUB, CardValue.QUEEN, new CardDef(null, null, "8", "Club")),
                       }
                )),
                new Project(ProjectType.Sira, new List<CardModel>(
                      new CardModel[]
                      {
                        new CardModel(CardColor.CLUB, CardValue.TEN, new CardDef(null, null, "8", "Club")),
                        new CardModel(CardColor.CLUB, CardValue.JACK, new CardDef(null, null, "8", "Club")),
                        new CardModel(CardColor.CLUB, CardValue.QUEEN, new CardDef(null, null, "8", "Club")),
                      }
                ))
            );
        }
    }

    public int NumSira
    {
        get { return numSira; }
    }
    public int Num50
    {
        get { return num50; }
    }
    public int Num100
    {
        get { return num100; }
    }
    public int Num400
    {
        get { return num400; }
    }

    /// <summary>
    /// Opens the project picker with all four counters at zero. The four SetProjectValue calls also
    /// bring previousTotal back to 0 and restore normal colours if the total was above 2.
    /// </summary>
    public void ShowProjects()
    {
        num400 = num100 = num50 = numSira = 0;

        SetProjectValue("Sira", numSira);
        SetProjectValue("50", num50);
        SetProjectValue("100", num100);
        SetProjectValue("400", num400);

        // PlayForward, then ResetToBeginning, then disabling leaves each row's slide tween at its
        // start position and stopped, ready to be played again.
        foreach (Transform child in projectsContainer.transform)
        {
            
            TweenPosition slideTween = child.GetComponent<TweenPosition>();
            slideTween.PlayForward();
            slideTween.ResetToBeginning();
            slideTween.enabled = false;
        }

        projectsContainer.SetActive(true);
    }

    public void HideProjects()
    {
        projectsContainer.SetActive(false);
    }

    /// <summary>
    /// Cycles 0, 1, 2, 0; SetProjectValue then refreshes the total and the colours.
    /// </summary>
    public void ToggleSira()
    {
        numSira++;
        if (numSira > 2) numSira = 0;

        SetProjectValue("Sira", numSira);
    }

    public void Toggle50()
    {
        num50++;
        if (num50 > 2) num50 = 0;

        SetProjectValue("50", num50);
    }

    public void Toggle100()
    {
        num100++;
        if (num100 > 2) num100 = 0;

        SetProjectValue("100", num100);
    }

    /// <summary>
    /// The 400 project cycles only 0, 1, 0.
    /// </summary>
    public void Toggle400()
    {
        num400++;
        if (num400 > 1) num400 = 0;

        SetProjectValue("400", num400);
    }

    /// <summary>
    /// Writes one counter and the total as "n/2". For example, with Sira at 2 and 50 going from 0
    /// to 1, previousTotal 2 becomes a total of 3, which turns the labels red. Going back to 2 or
    /// less restores them.
    /// </summary>
    private void SetProjectValue(string name, int value)
    {
        projectsContainer.transform.Find(name + "/Amount/Label").GetComponent<UILabel>().text = "" + value;

        int projectTotal = numSira + num50 + num100 + num400;

        projectsContainer.transform.Find("Number").GetComponent<UILabel>().text = projectTotal + "/2";
        
        if (previousTotal <= 2 && projectTotal > 2)
        {
            SetProjectLabelColors(Color.red);
        }
        else if (previousTotal > 2 && projectTotal <= 2)
        {
            SetProjectLabelColors(Color.black);
        }

        previousTotal = projectTotal;
    }

    /// <summary>
    /// The total label uses white where the other labels use black.
    /// </summary>
    private void SetProjectLabelColors(Color col)
    {
        projectsContainer.transform.Find("Number").GetComponent<UILabel>().color = (col == Color.black) ? Color.white : col;

        projectsContainer.transform.Find("Sira/Amount/Label").GetComponent<UILabel>().color = col;
        projectsContainer.transform.Find("50/Amount/Label").GetComponent<UILabel>().color = col;
        projectsContainer.transform.Find("100/Amount/Label").GetComponent<UILabel>().color = col;
        projectsContainer.transform.Find("400/Amount/Label").GetComponent<UILabel>().color = col;
    }

    /// <summary>
    /// Fills up to four card slots, C0 to C3, per project above the seat's bubble; cards beyond
    /// four are not shown. It then anchors the bubble edge to the last visible project and restarts
    /// the bubble's fade from the beginning.
    /// </summary>
    public void ShowProjects(HandCardPosition pos, Project p1, Project p2 = null)
    {
        Transform playerContainer = playersContainer.FindChild("Player " + pos.ToString()[0] + pos.ToString().ToLower().Substring(1));

        Transform proj1 = playerContainer.Find("OverPanel/ProjectBubble/Projects/Project1");
        Transform proj2 = playerContainer.Find("OverPanel/ProjectBubble/Projects/Project2");

        for(int i = 0; i < 4; i++)
        {
            Transform c = proj1.FindChild("C" + i);
            if (i < p1.projectCards.Count)
            {
                c.gameObject.SetActive(true);
                c.GetComponent<UISprite>().spriteName = p1.projectCards[i].def.Symbol + "-" + p1.projectCards[i].def.Text;
            }
            else
            {
                c.gameObject.SetActive(false);
            }
        }
        
        proj1.GetComponent<UIGrid>().Reposition();

        if (p2 == null)
        {
            proj2.gameObject.SetActive(false);

            // With one project, the bubble edge follows Project1. The west seat uses the right
            // anchor with -9; the other seats use the left anchor with 25.
            if (pos == HandCardPosition.WEST)
            {
                proj2.parent.GetComponent<UIWidget>().rightAnchor.target = proj1;
                proj2.parent.GetComponent<UIWidget>().rightAnchor.absolute = -9;
            }
            else
            {
                proj2.parent.GetComponent<UIWidget>().leftAnchor.target = proj1;
                proj2.parent.GetComponent<UIWidget>().leftAnchor.absolute = 25;
            }
            proj2.parent.GetComponent<UIWidget>().ResetAndUpdateAnchors();
        }
        else
        {
            proj2.gameObject.SetActive(true);

            // With two projects, the bubble edge follows Project2 with an offset of 3 on the same
            // side rule.
            if (pos == HandCardPosition.WEST)
            {
                proj2.parent.GetComponent<UIWidget>().rightAnchor.target = proj2;
                proj2.parent.GetComponent<UIWidget>().rightAnchor.absolute = 3;
            }
            else
            {
                proj2.parent.GetComponent<UIWidget>().leftAnchor.target = proj2;
                proj2.parent.GetComponent<UIWidget>().leftAnchor.absolute = 3;
            }
            proj2.parent.GetComponent<UIWidget>().ResetAndUpdateAnchors();

            for (int i = 0; i<4; i++)
            {
                Transform c = proj2.FindChild("C" + i);
                if (i < p2.projectCards.Count)
                {
                    c.gameObject.SetActive(true);
                    c.GetComponent<UISprite>().spriteName = p2.projectCards[i].def.Symbol + "-" + p2.projectCards[i].def.Text;
                }
                else
                {
                    c.gameObject.SetActive(false);
                }
            }
            proj2.GetComponent<UIGrid>().Reposition();
        }

        // Resetting before playing forward makes the bubble fade in again even if it was already
        // shown.
        proj2.parent.parent.GetComponent<TweenAlpha>().ResetToBeginning();
        proj2.parent.parent.GetComponent<TweenAlpha>().PlayForward();
    }
    /// <summary>
    /// Factors 2 to 5 map to the localized terms Double, Triple, Quadruple and Gahwa. Any other
    /// factor keeps the label's previous text. The shaped text is copied into doubleText after a
    /// fixed leading character. The double menu itself opens only when canDouble is true.
    /// </summary>
    public void ShowDouble(int doubleFactor, bool canDouble = true)
    {
        UILabel takeBidDoubleLabel = takeBidDouble.transform.Find("Double/Label").GetComponent<UILabel>();

        switch (doubleFactor)
        {
            case 2:
                takeBidDoubleLabel.text = LocalizationManager.GetTermTranslation("Double");
                break;
            case 3:
                takeBidDoubleLabel.text = LocalizationManager.GetTermTranslation("Triple");
                break;
            case 4:
                takeBidDoubleLabel.text = LocalizationManager.GetTermTranslation("Quadruple");
                break;
            case 5:
                takeBidDoubleLabel.text = LocalizationManager.GetTermTranslation("Gahwa");
                break;
        }

        takeBidDoubleLabel.text = ArabicFixer.Fix(takeBidDoubleLabel.text);
        
        doubleText.gameObject.SetActive(true);
        doubleText.text = "؟" + takeBidDoubleLabel.text;

        if (canDouble)
        {
            takeBidDouble.SetActive(true);
        }
    }
    /// <summary>
    /// Sends an accepted double and closes the menus.
    /// </summary>
    public void Double()
    {
        GameNetworkController.networkInstance.Double(true);
        HideMenus();
    }
    public void PassDouble()
    {
        GameNetworkController.networkInstance.PassDouble(false);
        HideMenus();
    }

    /// <summary>
    /// Fills the round-result table and fades it in over 0.15 s. The "team2" column holds our
    /// values and "team1" holds theirs.
    /// </summary>
    public void ShowRoundResults(int ourPoints, int theirPoints, bool weBought, bool sun, int multiplier,
                                  int ourGround, int theirGround,
                                  List<Project> ourProjects, List<Project> theirProjects,
                                  int ourRoundedPoints, int theirRoundedPoints,
                                  bool themBelote, bool usBelote,
                                  int ourSum, int theirSum,
                                  bool contractFailed)
    {
        //INIT LABELS
        if (ourTitle == null)
        {
            // Cached on the first call; Row9 sits outside "Row Grid", unlike the other rows.
            Transform tableContent = roundResultScreen.transform.Find("TableContent");

            ourTitle = tableContent.Find("Players/Us").GetComponent<UILabel>();
            theirTitle = tableContent.Find("Players/Them").GetComponent<UILabel>();
            ourPointsLabel = tableContent.Find("Row Grid/Row1/Grid/team2").GetComponent<UILabel>();
            theirPointsLabel = tableContent.Find("Row Grid/Row1/Grid/team1").GetComponent<UILabel>();
            ourGroundLabel = tableContent.Find("Row Grid/Row2/Grid/team2").GetComponent<UILabel>();
            theirGroundLabel = tableContent.Find("Row Grid/Row2/Grid/team1").GetComponent<UILabel>();
            ourSumLabel = tableContent.Find("Row Grid/Row8/Grid/team2").GetComponent<UILabel>();
            theirSumLabel = tableContent.Find("Row Grid/Row8/Grid/team1").GetComponent<UILabel>();
            ourRoundedLabel = tableContent.Find("Row9/Grid/team2").GetComponent<UILabel>();
            theirRoundedLabel = tableContent.Find("Row9/Grid/team1").GetComponent<UILabel>();

            ourProjectLabels = new UILabel[5];
            theirProjectLabels = new UILabel[5];

            for (int i = 0; i < 5; i++)
            {
                ourProjectLabels[i] = tableContent.Find(string.Format("Row Grid/Row{0}/Grid/team2", (i + 3))).GetComponent<UILabel>();
                theirProjectLabels[i] = tableContent.Find(string.Format("Row Grid/Row{0}/Grid/team1", (i + 3))).GetComponent<UILabel>();
            }
        }

        //FORMAT TITLES
        string contractLabel = sun ? "صن" : "حكم";
        // Multipliers 2 to 5 add a fixed Arabic suffix; 1 or any other value leaves the contract
        // word alone.
        switch (multiplier)
        {
            case 2:
                contractLabel += " دبل";
                break;
            case 3:
                contractLabel += " ثرى";
                break;
            case 4:
                contractLabel += " فور";
                break;
            case 5:
                contractLabel += " قهوه";
                break;
        }

        contractLabel = "(" + contractLabel + ")";

        // The contract text appears only on the title of the team that bought.
        ourTitle.text = ArabicFixer.Fix("نحن" + (weBought ? contractLabel : string.Empty));
        theirTitle.text = ArabicFixer.Fix("هم" + (!weBought ? contractLabel : string.Empty));


        //FILL POINTS, GROUND AND ROUNDED
        ourPointsLabel.text = "" + ourPoints;
        theirPointsLabel.text = "" + theirPoints;
        ourGroundLabel.text = "" + ourGround;
        theirGroundLabel.text = "" + theirGround;
        // The sum carries a fixed Arabic prefix only for the buying team when the contract failed.
        ourSumLabel.text = ArabicFixer.Fix(contractFailed && weBought ? "(خسرانه) " : string.Empty) + ourSum;
        theirSumLabel.text = ArabicFixer.Fix(contractFailed && !weBought ? "(خسرانه) " : string.Empty) + theirSum;
        ourRoundedLabel.text = "" + ourRoundedPoints;
        theirRoundedLabel.text = "" + theirRoundedPoints;

        //FILL PROJECTS
        for (int i = 0; i < 5; i++)
        {
            // Projects fill rows from the top. Belote (20 points) takes the row right after the
            // last project, so a team with five projects has no row left for it. Unused rows are
            // cleared so that values from the previous round do not remain.
            if (i < ourProjects.Count)
            {
                ourProjectLabels[i].text = ArabicFixer.Fix(ourProjects[i].ToString()) + " " + ourProjects[i].GetScore();
            }
            else if (i == ourProjects.Count && usBelote)
            {
                ourProjectLabels[i].text = ArabicFixer.Fix("بالوت") + " " + 20;
            }
            else
            {
                ourProjectLabels[i].text = string.Empty;
            }

            if (i < theirProjects.Count)
            {
                theirProjectLabels[i].text = ArabicFixer.Fix(theirProjects[i].ToString()) + " " + theirProjects[i].GetScore();
            }
            else if (i == theirProjects.Count && themBelote)
            {
                theirProjectLabels[i].text = ArabicFixer.Fix("بالوت") + " " + 20;
            }
            else
            {
                theirProjectLabels[i].text = string.Empty;
            }
        }

        TweenAlpha.Begin(this.roundResultScreen.gameObject, 0.15f, 1f);
    }

    /// <summary>
    /// Ends the waiting state for the three other seats and fades the waiting text out; the local
    /// South seat is not touched.
    /// </summary>
    public void StopWaiting()
    {
        StopWaiting(playersContainer.FindChild("Player West"));
        StopWaiting(playersContainer.FindChild("Player North"));
        StopWaiting(playersContainer.FindChild("Player East"));

        TweenAlpha.Begin(waitingText, 0.15f, 0);
    }

    /// <summary>
    /// Fades the seat's loading indicator out and its name and level in over 0.15 s each.
    /// </summary>
    private void StopWaiting(Transform t)
    {
        TweenAlpha.Begin(t.FindDeepChild("Loading").gameObject, 0.15f, 0);
        TweenAlpha.Begin(t.FindDeepChild("Name").gameObject, 0.15f, 1);
        TweenAlpha.Begin(t.FindDeepChild("LevelContainer").gameObject, 0.15f, 1);
    }
}
