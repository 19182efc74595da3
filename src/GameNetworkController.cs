/*
 * Runs a four-seat card game whose clients stay in step by replaying the same Photon RPCs. The
 * master client shuffles and sends the swap list and seat IDs, and every client rebuilds an
 * identical model, seating and hand objects from them. Each deal then flows through a dealing
 * coroutine, a resumable bidding enumerator, an optional doubling exchange, trick play and round
 * scoring, after which the master redeals. Non-positive seat IDs are bots, whose moves only the
 * master client decides and broadcasts. The Photon message queue is paused while cards animate and
 * reopened before the next decision, so incoming RPCs are applied only once local state is ready
 * for them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameNetworkController : MonoBehaviour {

	public GameObject playerGameObject;
	public GameObject computerGameObject;
	public GameModel model;
	public CardDeck Deck;
	/// <summary>
	/// True only while startNetworkBidding owns the turn; ForcePlay reads it to turn a timeout into
	/// a bidding pass.
	/// </summary>
	protected bool isBidding;
	/// <summary>
	/// Is -1 outside bidding, 0 to 7 in the card and color rounds, and 7 plus the turn in the Sun
	/// round; PlayerLeftGame reads it to tell whether a freshly made bot is due to bid.
	/// </summary>
	int biddingRound = -1;
	//set Transforms positions of the player cards on the inspector
	public Transform[] handCardsPositions;
	//set Transforms positions of the card on the table on the inspector	
	public Transform[] tableCardsPositions;
	public TableRoundScore tableRoundScore;
	/// <summary>
	/// Maps every model Player to the HandCards object that renders its cards. The Player is the
	/// key, so a bot that replaces a leaver keeps the same entry.
	/// </summary>
	public IDictionary<Player, HandCards> pcCards;
	/// <summary>
	/// Built on the same model in startGameController; it supplies trick winners, trick stack
	/// scores and the round and game results.
	/// </summary>
	protected internal RefereeEngine referee;

	protected internal NGuiBehaviour nGui;

	//scores
	protected int usScore = 0, themScore = 0;
	/// <summary>
	/// Displayed trick scores that Update counts up toward usScore and themScore.
	/// ChangeTableTotalScore zeroes all four together.
	/// </summary>
	protected float newUsScore = 0, newThemScore = 0;

	//Variable to determine that the game was hosted (no need to create it anyore)	
	public bool gameHosted,gamePlaying;
	public string gameId;

	/// <summary>
	/// Reset to 2 whenever a bid is settled. Every accepted double adds one, and 6 marks that the
	/// cap was passed. The round screen receives doubleFactor - 1.
	/// </summary>
	public int doubleFactor = 2;
	/// <summary>
	/// Stops this client from sending a second double or pass before its own broadcast has come
	/// back.
	/// </summary>
	bool iCanDouble = true;

	public NetworkSceneNGUIBehaviour networkNguiBehaviour;
	public AISceneNGUIBehaviour aiNguiBehaviour;
	/// <summary>
	/// Keyed by Photon player ID for humans and by a non-positive ID for bots. PlayerLeftGame
	/// re-keys a leaver under a fresh negative ID.
	/// </summary>
	private IDictionary<int, Player> playerById;
	/// <summary>
	/// Four seat IDs in the host's order. Indices 0 and 1 fill the first team and 2 and 3 the
	/// second, as startGameController assigns them.
	/// </summary>
	private int[] playersIds;
	private int myId;
	private GameNetworkManager network;
	private PhotonView pv;
	/// <summary>
	/// The current bidding iterator. Each MoveNext runs exactly one bidding turn, and TakeBidCard
	/// swaps it for the Sun-round iterator.
	/// </summary>
	private IEnumerator biddingEnumerator;

	/// <summary>
	/// Counts Rematch RPCs received and wraps back to 0 after the fourth.
	/// </summary>
	public int rematchStatus = 0;

	/// <summary>
	/// Indices 0 and 1 hold the running trick scores and 2 and 3 the totals, each as Us then Them.
	/// </summary>
	protected UILabel[] tableScoreText;

	/// <summary>
	/// Passes counted during the doubling exchange. Bot opponents are counted as passes up front,
	/// and two passes end the exchange.
	/// </summary>
	int doublesPassed;
	bool isDoubling;
	/// <summary>
	/// Set when a player leaves mid-doubling, so that late Double or PassDouble RPCs do nothing.
	/// </summary>
	bool doublingCanceled;
	/// <summary>
	/// The first opponent whose double was accepted. Later raises alternate between this player and
	/// the taker.
	/// </summary>
	Player doubler;

	static GameNetworkController _networkInstance;

	//Get Instance
	public static bool isActive
	{
		get { return _networkInstance != null; }
	}
	/// <summary>
	/// Returns the scene's controller and caches it for isActive. If none exists, it creates one on
	/// a new GameObject that survives scene loads.
	/// </summary>
	public static GameNetworkController networkInstance
	{
		get
		{
			if (_networkInstance == null)
			{
				_networkInstance = FindObjectOfType(typeof(GameNetworkController)) as GameNetworkController;

				if (_networkInstance == null)
				{
					GameObject singletonGameObject = new GameObject("_gameNetworkController");
					DontDestroyOnLoad(singletonGameObject);
					_networkInstance = singletonGameObject.AddComponent<GameNetworkController>();
				}
			}

			return _networkInstance;
		}
	}

	#region Monobehaviour Events
	//Initialization of variables
	protected void Awake(){

		nGui = GameObject.Find("UI Root").GetComponentInChildren<NGuiBehaviour>();

		 gameHosted = false;		// false when the Game has no been Hosted but true when it has (by the function below(Create Deck))
		 gamePlaying = false;	
		network = GetComponent<GameNetworkManager>();
		pv = GetComponent<PhotonView>();

		// Picks the network or AI UI from the global game mode and enables it; every later nGui
		// call goes to the one chosen here.
		nGui = (GlobalGameObject.game.networkGame)? networkNguiBehaviour : aiNguiBehaviour;
		nGui.enabled = true;
	}

	void Update () {
		// Counts the shown score up toward the real one at 10 points per second when the gap is
		// under 8, else 50, and clamps so it never passes the target. Example: real 20 and shown
		// 15 steps at 10 per second; real 60 and shown 15 steps at 50 until the gap drops under 8.
		if (newUsScore < usScore) {
			int speed = (usScore - newUsScore < 8)?10:50;
			newUsScore += Time.deltaTime * speed;
			newUsScore = (newUsScore > usScore)?usScore:newUsScore;
			tableScoreText[0].text = "" + (int)newUsScore;
		}
		if (newThemScore < themScore) {
			int speed = (themScore - newThemScore < 8)?10:50;
			newThemScore += Time.deltaTime * speed;
			newThemScore = (newThemScore > themScore)?themScore:newThemScore;
			tableScoreText[1].text = "" + (int)newThemScore;
		}
	}
	#endregion

	#region NetworkStart
	//host network game
	public void CreateDeck ()
	{

		// Host only: shuffles, keeps the swap list, and builds a four-slot seat array. Humans fill
		// slots in playerList order, and each empty slot i gets -i, so two humans a and b give [a,
		// b, -2, -3]. The others receive both lists through CreateDeckWishShuffle while the host
		// applies them directly, so every client seats and deals identically.
		Deck.Initialize();
		Deck.Reset();
		int[] swaps = Deck.Shuffle ();
		string result = UnityConstants.ConvertIntArrayToString (swaps);
		PhotonPlayer[] playerList = PhotonNetwork.playerList;
		int[] ids = new int[4];
		int i = 0;
		foreach (PhotonPlayer player in playerList) {
			ids [i] = player.ID;
			i++;
		}
		// Empty seats become bots; everywhere else, an ID above 0 is treated as a human.
		while (i< 4) {
			ids [i] = i * -1;
			i++;
		}
		pv.RPC("CreateDeckWishShuffle", PhotonTargets.Others,result,UnityConstants.ConvertIntArrayToString(ids));
		Debug.Log("IDS " + ids.Length);
		InitNetworkGame(ids);
		StartNetworkGame();
	}
	/// <summary>
	/// Entry point on the non-host clients: marks the network game as started, seats players from
	/// the host's ID string, then replays the host's swaps through ReceiveNewDeck.
	/// </summary>
	[PunRPC]
	void CreateDeckWishShuffle (string result, string ids)
	{
		network.gameStarted = true;		
		InitNetworkGame(UnityConstants.ConvertStringToIntArray(ids));
		ReceiveNewDeck(result);
	}
	//network game RPC: sends the suffled deck
	[PunRPC]
	void ReceiveNewDeck (string result)
	{
		// Rebuilds the deck and applies the received swaps, so the card order matches the host's
		// shuffle. It clears the project winner left over from the previous deal, then starts
		// dealing. For every later deal, startGame sends it to all clients, the host included.
		Debug.Log("RECEIVED NEW DECK");
		int[] swaps = UnityConstants.ConvertStringToIntArray (result);
		Deck.Initialize();
		Deck.Reset();
		Deck.ShuffleWithSwaps (swaps);
		projectWinningTeam = null;
		StartNetworkGame();
	}
	//client network initialize function
	public void InitNetworkGame(int[] ids){	
		// Stores the seat IDs and the local Photon ID before startGameController reads both.
		playersIds = ids;
		myId = PhotonNetwork.player.ID;
		Debug.Log("ID " + myId);
		startGameController ();		
	}
	/// <summary>
	/// Creates a fresh model and referee, then binds the four model seats to IDs and screen
	/// positions. Model seats take playersIds[0], [2], [1] and [3] in turn, while the screen slot
	/// advances one step each time from offsets[i], where i is the local index. This puts the local
	/// player on SOUTH and the partner opposite. Example: local index 1 starts at slot 2, so ids[0]
	/// is NORTH, ids[2] EAST, ids[1] SOUTH and ids[3] WEST.
	/// </summary>
	protected virtual void startGameController(){
		model = new GameModel ();	// Initializing Front-End Game
		referee = new RefereeEngine (model); //	Initializing Back-End Game for Calculating Scores
		// get an object of the tableRoundScores
		if (tableRoundScore == null) {
			tableRoundScore = new TableRoundScore ();
		}
		pcCards = new Dictionary<Player, HandCards> ();
		playerById = new Dictionary<int, Player>();
		int i = 0;
		foreach(int id in playersIds){//when the loop excutes ,i is already pointing at the correct position of local player
			if(myId == id){
				break;
			}
			i++;
		}
		Debug.Log(i);
		int[] offsets = new int[4]{0,2,3,1};
		HandCardPosition[] Positions = new HandCardPosition[4]{HandCardPosition.SOUTH,HandCardPosition.WEST,HandCardPosition.NORTH,HandCardPosition.EAST};
		int currentPos = offsets[i];
		Player currentPlayer;
		//add a new user
		currentPlayer = model.FirstTeam.FirstPlayer;
		currentPlayer.ID = playersIds[0];
		playerById.Add(currentPlayer.ID,currentPlayer);
		//initialize the hand cards object(Computer or player)
		CreateHandCards(CreateHandCards(currentPlayer.ID>0/*is player*/),Positions[currentPos],
		                handCardsPositions[currentPos],tableCardsPositions[currentPos],currentPlayer);
		SetPlayerData (Positions [currentPos], currentPlayer.ID);
		//added to the next position
		currentPos = (currentPos+1)%4;
		//add a new user
		currentPlayer = model.SecondTeam.FirstPlayer;
		currentPlayer.ID = playersIds[2]; //person 4
		playerById.Add(currentPlayer.ID,currentPlayer);
		//initialize the hand cards object(Computer or player)
		CreateHandCards(CreateHandCards(currentPlayer.ID>0 /*is player*/),Positions[currentPos],
		                handCardsPositions[currentPos],tableCardsPositions[currentPos],currentPlayer);
		SetPlayerData (Positions [currentPos], currentPlayer.ID);
		//added to the next position
		currentPos = (currentPos+1)%4;
		//add a new user
		currentPlayer = model.FirstTeam.SecondPlayer;
		currentPlayer.ID = playersIds[1]; //person 2
		playerById.Add(currentPlayer.ID,currentPlayer);
		//initialize the hand cards object(Computer or player)
		CreateHandCards(CreateHandCards(currentPlayer.ID>0 /*is player*/),Positions[currentPos],
		                handCardsPositions[currentPos],tableCardsPositions[currentPos],currentPlayer);
		SetPlayerData (Positions [currentPos], currentPlayer.ID);
		//added to the next position
		currentPos = (currentPos+1)%4;
		//add a new user
		currentPlayer = model.SecondTeam.SecondPlayer;
		currentPlayer.ID = playersIds[3]; //person 3
		playerById.Add(currentPlayer.ID,currentPlayer);
		//initialize the hand cards object(Computer or player)
		CreateHandCards(CreateHandCards(currentPlayer.ID>0 /*is player*/),Positions[currentPos],
		                handCardsPositions[currentPos],tableCardsPositions[currentPos],currentPlayer);
		SetPlayerData (Positions [currentPos], currentPlayer.ID);
		nGui.StopWaiting ();
	}
	/// <summary>
	/// Wires a HandCards instance to its player, model, screen slot and transforms, and registers
	/// it in pcCards, overwriting any earlier entry for that player.
	/// </summary>
	protected void CreateHandCards(HandCards handCards, HandCardPosition handpos, Transform pos, Transform tablePos, Player user){
		handCards.player = user;
		handCards.model = model;
		handCards.handCardPosition = handpos;
		handCards.pos = pos;
		handCards.tablePos = tablePos;
		pcCards [user] = handCards;
		
	}
	
	/// <summary>
	/// Network games use 6 plus the skill level, capped at 9, so skill 2 gives 8 and skill 5 gives
	/// 9. AI games use the chosen difficulty unchanged.
	/// </summary>
	public virtual int GetAIForDifficulty(HandCardPosition pos) {
		int forcedDifficulty = 6 + GlobalGameObject.game.skillLevel;
		if (forcedDifficulty > 9)
			forcedDifficulty = 9;
		return (GlobalGameObject.game.networkGame)?forcedDifficulty:GlobalGameObject.game.aiDifficulty;
	}

	/// <summary>
	/// Shows avatar, name and level for remote humans only, read from their Photon custom
	/// properties. Bots and the local player are skipped.
	/// </summary>
	private void SetPlayerData(HandCardPosition pos, int id) {
		if (id <= 0 || id == myId)
			return;
		foreach(PhotonPlayer player in PhotonNetwork.playerList) {
			if (player.ID == id) {
				nGui.SetPlayerInfo(pos, (int)player.customProperties["avatarIndex"], (string)player.customProperties["name"], (int)player.customProperties["level"]);
				break;
			}
		}
	}
	
	/// <summary>
	/// Humans, remote ones included, get the PlayerHandCards prefab; bots get ComputerHandCards
	/// with a difficulty. Play later tells a local human from a remote one by comparing IDs.
	/// </summary>
	private HandCards CreateHandCards(bool isPlayer){
		if (isPlayer) {
			return (Instantiate (playerGameObject) as GameObject).GetComponent<PlayerHandCards>();		
		} else {
			ComputerHandCards c = (Instantiate (computerGameObject) as GameObject).GetComponent<ComputerHandCards>();
			c.difficulty = GetAIForDifficulty(HandCardPosition.NONE);
			return c;
		}
	}
	/// <summary>
	/// Returns the ID of the player whose hand sits at the given screen slot, or -1 when no hand
	/// matches.
	/// </summary>
	public int GetIdFromPosition(HandCardPosition pos) {
		foreach(Player p in model.players) {
			if (pcCards[p].handCardPosition == pos) {
				return p.ID;
			}
		}
		return -1;
	}
	
	//elso kor: distributeCardsFirstRound
	public void StartNetworkGame(){	
		//get the bid
		gameHosted = true;
		// Binds the score labels and clears the trump display before the first deal.
		InitTable();

		// Holds incoming RPCs while cards are dealt. distributeCardsFirstRound reopens the queue
		// only after the bidding iterator exists, so a bid RPC cannot arrive before there is a
		// turn to advance.
		PhotonNetwork.isMessageQueueRunning = false;
		StartCoroutine(distributeCardsFirstRound());
	}

	/// <summary>
	/// Turns the leaver's seat into a bot but keeps the same Player object, so team and turn
	/// references in the model stay valid. The new ID is one below the lowest remaining ID, and at
	/// most -1: remaining {5, 7, -3} gives -4, and remaining {5, 7, 9} gives -1. Every client
	/// computes it from the same keys, so all clients agree on the bot's ID.
	/// </summary>
	public void PlayerLeftGame(int id) {
		Player leftPlayer = playerById[id];
		playerById.Remove(id);
		int minPlayerId = int.MaxValue;
		foreach(int pid in playerById.Keys) {
			if (pid < minPlayerId)
				minPlayerId = pid;
		}
		minPlayerId--;
		if (minPlayerId >= 0)
			minPlayerId = -1;
		HandCards oldCards = pcCards[leftPlayer];
		HandCards newCards = CreateHandCards(false);

		newCards.player = leftPlayer;
		newCards.player.ID = minPlayerId;
		playerById.Add(minPlayerId, newCards.player);
		newCards.model = model;
		newCards.handCardPosition = oldCards.handCardPosition;
		newCards.pos = oldCards.pos;
		newCards.tablePos = oldCards.tablePos;
		newCards.tableIndex = oldCards.tableIndex;
		pcCards [leftPlayer] = newCards;

		// The existing card objects move to the bot's HandCards and their controllers are
		// repointed, so nothing is dealt again.
		newCards.cardObjects = oldCards.cardObjects;
		((NetworkSceneNGUIBehaviour)nGui).ReplacePlayerWithBot(oldCards.handCardPosition);
		foreach (GameObject card in newCards.cardObjects) {
			card.GetComponent<PlayerCardController>().handCards = newCards;
		}
		Debug.Log("Player Left Game");
		// decide next action
		if (PhotonNetwork.isMasterClient) {
			if (model.Table.Complete()) {
				StartCoroutine(_FinishRound());
			} else if (waitingForAI || (biddingRound>-1 && model.CurrentPlayer == newCards.player)) {
				ContinueBidding();
			} else if (!isDoubling) {
				PhotonNetwork.isMessageQueueRunning = false;
				StartCoroutine(_Play());
			}
		}
		// Every client abandons an open doubling exchange and goes straight to the second deal;
		// doublingCanceled turns Double and PassDouble RPCs still in flight into no-ops.
		if (isDoubling) {
			doublingCanceled = true;
			isDoubling = false;
			foreach(Player p in model.players)
				nGui.StopTimer(pcCards[p].handCardPosition);
			PhotonNetwork.isMessageQueueRunning = false;
			StartCoroutine(distributeCardsSecondRound());
		}
	}

	/// <summary>
	/// Every client applies a player's first card together with the player's project choices. A
	/// human who chose none, or more than two, skips projects and just plays the card. Otherwise
	/// the counts are handed to SetupProjects with the trump, and the counts it leaves behind are
	/// read back. A bot is sent requesting every kind and ends up with the types of its first one
	/// or two projects.
	/// </summary>
	[PunRPC]
	void PlayerSelectedProjects(int id, int index, int selectedSira, int selected50, int selected100, int selected400, bool bot){
		Player currentPlayer = playerById [id];
		HandCards currentHandCards = pcCards [currentPlayer];
		int projectCount = selectedSira + selected50 + selected100 + selected400;
		if (projectCount>2 || projectCount<=0) {
			if (!bot) {
				nGui.StopTimer(currentHandCards.handCardPosition);
				_PlayerPlayedThisCard (id, index);
				if (model.Table.Complete()) {
					if (PhotonNetwork.isMasterClient) {
						StartCoroutine (_FinishRound ());
					}
				} else {
					Debug.Log("FIND _PLAY Stack 1");
					PhotonNetwork.isMessageQueueRunning = false;
					StartCoroutine (_Play ());
				}
				return;
			}
		}
		currentPlayer.hand.selectedSira = selectedSira;
		currentPlayer.hand.selected50 = selected50;
		currentPlayer.hand.selected100 = selected100;
		currentPlayer.hand.selected400 = selected400;
		currentPlayer.hand.SetupProjects (model.trumpColor);
		selectedSira = currentPlayer.hand.selectedSira;
		selected50 = currentPlayer.hand.selected50;
		selected100 = currentPlayer.hand.selected100;
		selected400 = currentPlayer.hand.selected400;
		// A bot with no projects simply plays. Otherwise its counts are rebuilt from the types of
		// projects[0] and, when present, projects[1] only.
		if (bot) {
			if (currentPlayer.hand.projects.Count == 0) {
				nGui.StopTimer(currentHandCards.handCardPosition);
				_PlayerPlayedThisCard (id, index);
				if (model.Table.Complete ()) {
					if (PhotonNetwork.isMasterClient) {
						StartCoroutine (_FinishRound ());
					}
				} else {
					Debug.Log("FIND _PLAY Stack 1");
					PhotonNetwork.isMessageQueueRunning = false;
					StartCoroutine (_Play ());
				}
				return;
			}
			selectedSira = currentPlayer.hand.selectedSira = 0;
			selected50 = currentPlayer.hand.selected50 = 0;
			selected100 = currentPlayer.hand.selected100 = 0;
			selected400 = currentPlayer.hand.selected400 = 0;
			switch(currentPlayer.hand.projects[0].type) {
			case ProjectType.Sira: selectedSira++; break;
			case ProjectType.Fifty: selected50++; break;
			case ProjectType.Hundred: selected100++; break;
			case ProjectType.Fourhundred: selected400++; break;
			default: break;
			}
			if (currentPlayer.hand.projects.Count>=2){
				switch(currentPlayer.hand.projects[1].type) {
				case ProjectType.Sira: selectedSira++; break;
				case ProjectType.Fifty: selected50++; break;
				case ProjectType.Hundred: selected100++; break;
				case ProjectType.Fourhundred: selected400++; break;
				default: break;
				}
			}
		}
		// Joins one label per selected project, separated by a dash; one Sira and one 50 give the
		// Sira label followed by 50. The bubble appears only if the hand still holds a project.
		string projectChoices = string.Empty;
		for(; selectedSira>0; selectedSira--) projectChoices += ((projectChoices == string.Empty)?string.Empty:" - ") + ArabicSupport.ArabicFixer.Fix("سرا");
		for(; selected50>0; selected50--) projectChoices += ((projectChoices == string.Empty)?string.Empty:" - ") + "50";
		for(; selected100>0; selected100--) projectChoices += ((projectChoices == string.Empty)?string.Empty:" - ") + "100";
		for(; selected400>0; selected400--) projectChoices += ((projectChoices == string.Empty)?string.Empty:" - ") + "400";
		if (currentPlayer.hand.projects.Count > 0)
			nGui.ShowBubble(pcCards[currentPlayer].handCardPosition, projectChoices);
		nGui.StopTimer(currentHandCards.handCardPosition);
		// From here the card enters the model exactly as in PlayerPlayedThisCard. Only the master
		// closes a full trick, so FinishRound is sent once.
		_PlayerPlayedThisCard (id, index);
		if (model.Table.Complete()) {
			if (PhotonNetwork.isMasterClient) {
				StartCoroutine (_FinishRound ());
			}
		} else {
			Debug.Log("FIND _PLAY Stack 2");
			PhotonNetwork.isMessageQueueRunning = false;
			StartCoroutine (_Play ());
		}
	}

	/// <summary>
	/// Receives every card play. A hand still holding 8 cards marks the deal's first card, which
	/// carries the project choice. For a bot, the card is shown and the master requests its
	/// projects. A local human's choices are broadcast, and a remote human's card is only shown. In
	/// each of these cases PlayerSelectedProjects updates the model later.
	/// </summary>
	[PunRPC]
	void PlayerPlayedThisCard (int id, int index) {
		Debug.Log("(PlayerPlayedThisCard) " + id + ", " + index);
		Player currentPlayer = playerById [id];
		HandCards currentHandCards = pcCards [currentPlayer];
		if (id < 0 && currentPlayer.hand.cards.Count == 8) {
			currentHandCards.PutCardOnTable(index);
			if (PhotonNetwork.isMasterClient) {
				pv.RPC ("PlayerSelectedProjects", PhotonTargets.AllViaServer, id, index, 2, 2, 2, 1, true);
			}
		} else if (myId != id /*its the remote user */) {
			//place the card on the table
			currentHandCards.PutCardOnTable (index);
		} else if (myId == id && currentPlayer.hand.cards.Count == 8) {
			//if its the local player and its the first project round
			nGui.HideProjects();
			pv.RPC ("PlayerSelectedProjects", PhotonTargets.AllViaServer, id, index, nGui.NumSira, nGui.Num50, nGui.Num100, nGui.Num400, false);
		}

		//this is the start of the game:Project round
		Debug.Log("Hand count " + currentPlayer.hand.cards.Count);
		// Returning here leaves the model untouched until PlayerSelectedProjects arrives, so the
		// first card is applied only once.
		if (currentPlayer.hand.cards.Count == 8) {
			return;
		} else if (currentPlayer.hand.cards.Count == 7) {
			// A player's second card is the point at which that player's projects become visible.
			CalculateAndShowProject(currentPlayer);
		}
		nGui.StopTimer(currentHandCards.handCardPosition);
		_PlayerPlayedThisCard(id, index);
		if (model.Table.Complete ()) {
			if (PhotonNetwork.isMasterClient) {
				StartCoroutine (_FinishRound ());
			}
		} else {
			Debug.Log("FIND _PLAY Stack 3");
			PhotonNetwork.isMessageQueueRunning = false;
			StartCoroutine (_Play ());
		}
	}

	/// <summary>
	/// Works out the project-winning team once per deal, when first needed. It then shows the
	/// player's one or two projects only if the player is on that team.
	/// </summary>
	void CalculateAndShowProject(Player player) {
		if (projectWinningTeam == null)
			SetProjectWinningTeam();
		if (model.getTeam(player) == projectWinningTeam) {
			if (player.hand.projects.Count == 1) {
				nGui.ShowProjects(pcCards[player].handCardPosition, player.hand.projects[0]);
			} else if (player.hand.projects.Count == 2) {
				nGui.ShowProjects(pcCards[player].handCardPosition, player.hand.projects[0], player.hand.projects[1]);
			}
		}
	}
	public Team projectWinningTeam;
	/// <summary>
	/// Starts at the player after the dealer and checks the next three in turn, keeping whoever has
	/// the strongest first project. A CompareTo result of 0 keeps the earlier player, so ties
	/// follow turn order. If nobody has a project, the first player after the dealer stays on top
	/// and nothing is shown.
	/// </summary>
	void SetProjectWinningTeam() {
		Player topPlayer = model.getNextPlayer(model.CurrentDistributer);
		Player nextPlayer = model.getNextPlayer(topPlayer);
		for (int i = 0; i < 3; i++) {
			if (nextPlayer.hand.projects.Count != 0)
				topPlayer = ComparePlayerProjects(topPlayer, nextPlayer);
			nextPlayer = model.getNextPlayer(nextPlayer);
		}
		projectWinningTeam = model.getTeam(topPlayer);
	}
	/// <summary>
	/// Compares only each player's first project. A player without projects loses to one with
	/// projects, and p1 wins ties.
	/// </summary>
	Player ComparePlayerProjects(Player p1, Player p2) {
		if (p1.hand.projects.Count == 0 && p2.hand.projects.Count == 0)
			return p1;
		if (p1.hand.projects.Count == 0)
			return p2;
		if (p2.hand.projects.Count == 0)
			return p1;
		if (p1.hand.projects[0].CompareTo(p2.hand.projects[0])>-1)
			return p1;
		else return p2;
	}

	/// <summary>
	/// After a short pause, the master broadcasts FinishRound via the server to every client,
	/// itself included.
	/// </summary>
	IEnumerator _FinishRound(){
		yield return new WaitForSeconds (0.35f);
		pv.RPC ("FinishRound", PhotonTargets.AllViaServer);
	}
	/// <summary>
	/// Polls every 0.01 s until no hand has a card in flight, then calls Play, which reopens the
	/// message queue.
	/// </summary>
	IEnumerator _Play(){
		yield return new WaitForSeconds (0.11f);
		for(;;) {
			int finishedHands = 0;
			foreach(HandCards hand in pcCards.Values) {
				if (!hand.waitingForFly) {
					finishedHands++;
				}
			}
			if (finishedHands==4)
			{
				break;
			}
			yield return new WaitForSeconds(0.01f);
		}

		Play();
	}
	/// <summary>
	/// Acts for the current turn: passes the bid, passes the double, or, after locking and
	/// undimming the hand's cards, picks a card with AiPlayCard(0). Play calls it when only one
	/// card remains.
	/// </summary>
	public virtual void ForcePlay() {
		Player currentPlayer = model.CurrentPlayer;
		HandCards currentHandCards = pcCards [currentPlayer];
		if (isBidding) {
			nGui.HideMenus();
			GlobalPassBidding();
		} else if (isDoubling) {
			PassDouble();
		} else if (currentHandCards is PlayerHandCards) {
			foreach(GameObject cardGO in currentHandCards.cardObjects) {
				PlayerCardController card = cardGO.GetComponent<PlayerCardController>();   
				card.DisableCard();
				card.SetDimmed(false);
			}
			int index = currentPlayer.Hand.AiPlayCard(0);
			currentHandCards.ChooseCardToPlay(index);
			nGui.StopTimer(currentHandCards.handCardPosition);
		}
	}

	/// <summary>
	/// Reopens the queue so the awaited move can arrive, then starts the turn timer. The local
	/// human is prompted, a remote human's move is awaited as an RPC, and a bot is played only on
	/// the master. Nothing happens outside play or while a full trick waits to be closed.
	/// </summary>
	void Play(){
		PhotonNetwork.isMessageQueueRunning = true;	
		Debug.Log("playing");
		if (!gamePlaying || model.Table.Complete())
			return;
		


		Player currentPlayer = model.CurrentPlayer;	
		CardModel PlayerCard = null;
		HandCards currentHandCards = pcCards [currentPlayer];
		nGui.StartTimer (currentHandCards.handCardPosition);

		if (currentHandCards is PlayerHandCards && myId == currentPlayer.ID) { //this is the handcard for the local user. so its its turn, make it clickable
			currentHandCards.AskUserToPlay ();		
			// A single remaining card is played at once, without waiting for a click.
			if( currentHandCards.cardObjects.Count == 1 ){
				ForcePlay();
			}
			Debug.Log("Play 1: " + currentPlayer.ID);
		} else if (currentHandCards is PlayerHandCards && myId != currentPlayer.ID) { // this is the handcard of the remote user, remote user = remote player
			Debug.Log("Play 2: " + currentPlayer.ID);
		} else if (PhotonNetwork.isMasterClient && currentHandCards is ComputerHandCards)//Master client AI
		{//this is the computer
			Debug.Log("Play 3: " + currentPlayer.ID);
			PlayerCard = currentHandCards.ChooseCardToPlay (0);
			//if the player has only one possible card to play, instantly play it
			int index = currentPlayer.Hand.GetCardIndex(PlayerCard);
			// A bot's last card goes out at once; any other card is sent after 0.35 s.
			if (currentHandCards.cardObjects.Count == 1 ) {
				Debug.Log("!!!! Called PlayerPlayedThisCard " + currentPlayer.ID + " " + index);
				pv.RPC ("PlayerPlayedThisCard", PhotonTargets.AllViaServer, currentPlayer.ID, index);
			}
			else StartCoroutine(AIDelayedRpc(currentPlayer.ID,index));
		}
	}
	IEnumerator AIDelayedRpc(int playerID, int index) {
		yield return new WaitForSeconds(0.35f);
		Debug.Log("!!!! Called PlayerPlayedThisCard " + playerID + " " + index);
		pv.RPC ("PlayerPlayedThisCard", PhotonTargets.AllViaServer, playerID, index);
	}
	/// <summary>
	/// Sent via the server to all clients, this one included, so the local card goes through the
	/// same PlayerPlayedThisCard path as everyone else's.
	/// </summary>
	public void IChooseThisCard(int index){		
		nGui.StopTimer(pcCards[model.currentPlayer].handCardPosition);
		Debug.Log("!!!! Called PlayerPlayedThisCard " + index);
		pv.RPC ("PlayerPlayedThisCard", PhotonTargets.AllViaServer, myId, index);

	}




	/// <summary>
	/// Sent to the other clients only, and PlayerSaid also ignores the sender's own ID.
	/// </summary>
	public void SendChat(int selectedPack, int chatToSend){
		pv.RPC ("PlayerSaid", PhotonTargets.Others, myId, selectedPack, chatToSend);
	}

	[PunRPC]
	void PlayerSaid (int playerId, int selectedPack, int chatToRecieve) {
		if (playerId == myId)
			return;
		foreach (Player p in model.players) {
			if (p.ID == playerId) {
				nGui.ShowBubble(pcCards[p].handCardPosition, selectedPack, chatToRecieve);
			}
		}
	}

	/// <summary>
	/// Closes a full trick on every client and returns at once if the table is empty. The winner's
	/// team takes the cards into its stack, and the winner leads next. The winner's remaining hand
	/// size decides whether another trick follows or the deal is scored.
	/// </summary>
	[PunRPC]
	void FinishRound () {
		if (model.Table.Empty)
		{
			return;
		}
		Player winner = referee.RoundWinnerPlayer;
		Team winnerTeam = model.getTeam (winner);
		IList<CardModel> roundResult = model.Table.removeAll();
		winnerTeam.CardStack.addAll(roundResult);
		model.currentPlayer = winner;
		int handSize = model.CurrentPlayer.Hand.Size;

		ChangeTableTrickScore();
		CardDef[] trickCards = new CardDef[4];

		foreach(HandCards hc in pcCards.Values) {
			// Records each table card at its screen slot before the cards fly to the winner, for
			// the last-trick display.
			trickCards[(int)hc.handCardPosition] = (hc.cardObjects[hc.tableIndex]).GetComponent<Card>().Definition;
			hc.RemoveCardOnTable(pcCards[winner].pos);
		}
		if (pcCards[winner].handCardPosition == HandCardPosition.SOUTH)
		{
			SoundManager.PlaySFX("TrickWin",false,0f);	
		}
		nGui.ChangeLastTrick(trickCards);
		foreach(Player p in model.players) {
			p.HasEkka = false;
		}
		// When the winner's hand is down to 0, the deal ends and scoring begins.
		if (handSize > 0) {//if still there are cards in the player's hands
			PhotonNetwork.isMessageQueueRunning = false;
			StartCoroutine (_Play ());
		} else {
			gamePlaying = false;
			model.Table.Reset();
			//calc the result and update the score for back end game model
			int team0Score = 0, team1Score = 0, team0PointsScore = 0, team1PointsScore = 0, team0ProjectScore = 0, team1ProjectScore = 0;
			int usBaloots = 0, themBaloots = 0;
			List<Project> team0Projects = null, team1Projects = null;
			bool firstFourthRound = false, secondFourthRound = false;
			Team localPlayerTeam = model.getTeam(playerById[myId]);
			// Fills the per-team totals, card points, project scores and project lists for the
			// round screen, and returns whether the contract was won or failed.
			RoundResult result = referee.getResultAndUpdateScore(localPlayerTeam, winnerTeam, out team0Score, out team1Score, out team0PointsScore, out team1PointsScore, out team0ProjectScore, out team1ProjectScore, out team0Projects, out team1Projects, out firstFourthRound, out secondFourthRound, out usBaloots, out themBaloots);
			//show round screen

			if (result == RoundResult.WON_CONTRACT)
			{
				SoundManager.PlaySFX("ContractFulfilled",false,0f);		
			}
			else if (result == RoundResult.FAILED_CONTRACT)
			{
				if (model.getTeam(model.Taker)==model.getTeam(playerById[myId]))				
					SoundManager.PlaySFX("ContractNotFulfilled",false,0f);
				else
					SoundManager.PlaySFX("ContractFulfilled",false,0f);
			}
			// The round screen is skipped when this deal also ends the game.
			if (referee.GameWinner == null) {
				nGui.ShowRoundResults(team0Score, team1Score, localPlayerTeam==model.getTeam(model.Taker), model.trumpColor==CardColor.NONE, doubleFactor-1, team0PointsScore, team1PointsScore, team0Projects, team1Projects, usBaloots, themBaloots, firstFourthRound, secondFourthRound, team0ProjectScore, team1ProjectScore, result==RoundResult.FAILED_CONTRACT);
			}
			// Trick stacks are cleared and the model is advanced before the totals are shown.
			// ChangeTableTotalScore then records the new totals in tableRoundScore.
			putCardsBackIntoDeck (new Team[] { model.FirstTeam, model.SecondTeam });
			//reset the model 
			model.prepareNextRound(false);
			ChangeTableTotalScore();//display the scores from the handcards objects
			if (referee.GameWinner != null) {
				//the game is over since the game winner has won
				//we have to update the table total score texts and show the result
				Player localPlayer = playerById[myId];
				Team localTeam = model.getTeam(localPlayer);
				Team remoteTeam = model.getTeam(model.getNextPlayer(localPlayer));
				if (GlobalGameObject.game.networkGame) ((NetworkSceneNGUIBehaviour)nGui).UpdateRematchStatus(0);                
				// Each team's rank is the integer average of its two seats, so 1200 and 1000 give
				// 1100. Which opponent sits WEST and which EAST does not change remoteRank.
				int myRank = (GetPlayerRank(HandCardPosition.SOUTH) + GetPlayerRank(HandCardPosition.NORTH)) / 2;
				int remoteRank = (GetPlayerRank(HandCardPosition.WEST) + GetPlayerRank(HandCardPosition.EAST)) / 2;
				//if its the local player team (i won)
				if (referee.GameWinner == model.getTeam(localPlayer)) {                    
					
					// A network win is reported with both scores, both ranks and the rounds
					// played. On success, the returned money, experience and elo replace the local
					// values before the winning screen appears.
					if (GlobalGameObject.game.networkGame) {
						NetworkLoadingBehaviour.Instance.StartLoading();
						GlobalGameObject.game.api.WinGame(gameId, localTeam.score.Value, remoteTeam.score.Value, remoteRank, myRank, this.tableRoundScore.roundsPlayed, (BeloteAPI.WinGameResponse response) => {
							NetworkLoadingBehaviour.Instance.EndLoading();
							if (response.error == null) {// if nothing wrong happend,show winning screen with updated changes
								GlobalGameObject.game.moneyManager = new GameMoneyManager(response.user.money);
								GlobalGameObject.game.experienceManager = new GameExperienceManager(response.user.exp);
								GlobalGameObject.game.profileManager.wonGame();
								GlobalGameObject.game.elo = response.user.elo;
								GlobalGameObject.game.analyticsManager.WonGame(GlobalGameObject.game.experienceManager.Exp, GlobalGameObject.game.skillLevel, response.moneyReward);
								ShowWinningScreen(response.moneyReward, response.expReward, response.eloReward);
							} else {//if an error happened ,reset the game
								GlobalGameObject.game.ShowMessage("Error: Unable to save your progress, make sure you're connected to the internet",()=>{
									nGui.GoToMainMenu(false);
								});
							}
						});
					} else {
						// Offline, beating a difficulty for the first time records it and offers
						// the next one; a repeat win passes -1.
						int newBot = -1;
						if (!GlobalGameObject.game.aIManager.DefeatedBots.Contains(GlobalGameObject.game.aiDifficulty)) {
							newBot = GlobalGameObject.game.aiDifficulty + 1;
							GlobalGameObject.game.aIManager.DefeatedBots.Add(GlobalGameObject.game.aiDifficulty);
							GlobalGameObject.game.Save();
						}
						GlobalGameObject.game.analyticsManager.WonAI(GlobalGameObject.game.experienceManager.Level, GlobalGameObject.game.aiDifficulty);
						ShowWinningScreen(newBot);
					}
				} else {//if i lost
					if (GlobalGameObject.game.networkGame) {
						NetworkLoadingBehaviour.Instance.StartLoading();
						Debug.Log(gameId);
						Debug.Log(localTeam.score.Value);
						Debug.Log(remoteTeam.score.Value);
						Debug.Log(remoteRank);
						Debug.Log(myRank);
						Debug.Log(this.tableRoundScore.roundsPlayed);
						GlobalGameObject.game.api.LoseGame(gameId, localTeam.score.Value, remoteTeam.score.Value, remoteRank, myRank, this.tableRoundScore.roundsPlayed, (BeloteAPI.LoseGameResponse response) => {
							NetworkLoadingBehaviour.Instance.EndLoading();
							// if nothing wrong happend,show loosing screen with updated changes
							if (response.error == null) {
								GlobalGameObject.game.moneyManager = new GameMoneyManager(response.user.money);
								GlobalGameObject.game.experienceManager = new GameExperienceManager(response.user.exp);
								GlobalGameObject.game.profileManager.lostGame();
								GlobalGameObject.game.elo = response.user.elo;
								GlobalGameObject.game.analyticsManager.LostGame(GlobalGameObject.game.experienceManager.Exp, GlobalGameObject.game.skillLevel, GameConstants.levels[GlobalGameObject.game.skillLevel].bid);
								ShowLossScreen(GameConstants.levels[GlobalGameObject.game.skillLevel].bid, response.expReward, response.eloReward);
							} else {//if an error happened,reset the game
								GlobalGameObject.game.ShowMessage("Error: Unable to save your progress, make sure you're connected to the internet",()=>{
									nGui.GoToMainMenu(false);
								});
							}
						});
					} else {//AI
						GlobalGameObject.game.analyticsManager.LostAI(GlobalGameObject.game.experienceManager.Level, GlobalGameObject.game.aiDifficulty);
						ShowLossScreen();
					}
				}
			} else {//start new game
				// No team has won yet, so the next deal starts; only the master shuffles, inside
				// startGame.
				startGame ();
			}
		}
	}
	/// <summary>
	/// Returns each player's hand and the bid card to the deck model, and empties the hands.
	/// </summary>
	protected internal virtual void putCardsBackIntoDeck(CardDeckModel deck, Player[] players, CardModel bidCard)
	{
		foreach (Player p in players)
		{

			deck.addCards(p.Hand);
			p.Hand.reset();
		}
		deck.addCard(bidCard);
	}
	/// <summary>
	/// Empties each team's trick stack.
	/// </summary>
	protected internal virtual void putCardsBackIntoDeck(Team[] teams)
	{
		foreach (Team team in teams)
		{
			team.CardStack.reset();
		}
	}

	/// <summary>
	/// SOUTH is always the local player's elo. Other slots look up a seat ID through the model. A
	/// bot takes the elo of the AI profile for its difficulty, and a human takes the elo custom
	/// property. 1000 is used when no Photon player matches.
	/// </summary>
	int GetPlayerRank(HandCardPosition pos) {
		if (pos == HandCardPosition.SOUTH)
			return GlobalGameObject.game.elo;
		else {
			int remoteId = 0;
			if (pos == HandCardPosition.NORTH) {
				remoteId = model.getMyTeamMate(playerById[myId]).ID;
			} else if (pos == HandCardPosition.WEST) {
				remoteId = model.getOppositeTeam(model.getTeam(playerById[myId])).FirstPlayer.ID;
			} else {
				remoteId = model.getOppositeTeam(model.getTeam(playerById[myId])).SecondPlayer.ID;
			}
			int rank = 1000;
			if (remoteId < 0) {
				int aiIndex = networkInstance.GetAIForDifficulty(pos);
				rank = nGui.GetAiProfile(aiIndex).elo;
			} else {
				GlobalGameObject.game.analyticsManager.ViewedProfileIngame();
				foreach(PhotonPlayer player in PhotonNetwork.playerList) {
					if (player.ID == remoteId) {
						rank = (int)player.customProperties["elo"];
						break;
					}
				}
			}
			return rank;
		}
	}

	/*Shows the winning Panel*/
	protected void ShowWinningScreen(int moneyWon, int expBonus, int eloBonus) {
		// Shows the network winning screen, with the local team's score first.
		Player localPlayer = playerById[myId];
		Team localTeam = model.getTeam(localPlayer);
		Team remoteTeam = model.getTeam(model.getNextPlayer(localPlayer));

		((NetworkSceneNGUIBehaviour)nGui).ShowWinningScreen(localTeam.score.Value,remoteTeam.Score.Value, moneyWon, expBonus, eloBonus);
	}
	/// <summary>
	/// AI variant: scores come in first-team, second-team order, with the newly unlocked difficulty
	/// or -1.
	/// </summary>
	protected virtual void ShowWinningScreen(int newAi) {
		nGui.ShowWinningScreen(model.FirstTeam.score.Value,model.SecondTeam.Score.Value, newAi);
	}
	/// <summary>
	/// Does nothing outside network games; the AI overload covers those.
	/// </summary>
	protected void ShowLossScreen(int moneyLost, int expBonus, int eloLost) {
		if (GlobalGameObject.game.networkGame) {
			Player localPlayer = playerById[myId];
			Team localTeam = model.getTeam(localPlayer);
			Team remoteTeam = model.getTeam(model.getNextPlayer(localPlayer));

			((NetworkSceneNGUIBehaviour)nGui).ShowLossScreen(localTeam.score.Value,remoteTeam.Score.Value, moneyLost, expBonus, eloLost);
		}
	}
	protected virtual void ShowLossScreen() {
		nGui.ShowLossScreen(model.FirstTeam.score.Value, model.SecondTeam.Score.Value, 0);
	}
	

	/// <summary>
	/// Applies a card to the model on every client. The sender is made current first, so the turn
	/// follows the play that arrived. The card then moves from hand to table, and the turn passes
	/// on.
	/// </summary>
	void _PlayerPlayedThisCard (int id, int index) {
		Debug.Log("Card Player by " + id + ", index: " + index);
		Player currentPlayer = playerById [id];
		model.CurrentPlayer = currentPlayer;
		CardModel PlayerCard = currentPlayer.Hand.getCard (index);
		currentPlayer.Hand.removeCard(PlayerCard);
		model.Table.add (currentPlayer, PlayerCard);
		model.nextPlayer ();
	}	

	//set the bid card,the last thrown card by the deal;
	protected internal virtual void setBidCard()
	{
		// Pops the next deck card; after the first deal this is the 21st card, since 20 went to
		// the hands.
		model.BidCard = Deck.PopCardModel();
	}

	/// <summary>
	/// Deals three cards to each player, then two, starting after the dealer, for 20 cards in all,
	/// and sorts the model hand and the card objects after each card. Each pass wraps back to the
	/// dealer, so the first-bidder bubble lands on the player after the dealer. The bid card is
	/// shown at table slot 4, and the bidding iterator runs its first turn before the queue
	/// reopens.
	/// </summary>
	protected internal virtual IEnumerator distributeCardsFirstRound()
	{
		/*first,the Card Model will be given to the players the signals
		the second , the Card GameObject will be instantiat,and filled with theCard model 
		object(all of this is implemented inside the DistribuiteCards method)
		after that, move the GameObject to wherever needed (like the bidding round)
		and then destroy the object

		*/
		CardModel tempCard = null;
		Player player = model.CurrentDistributer;
		for (int i = 0; i < model.Players.Length; i++)
		{

			player = model.getNextPlayer(player);
			Debug.Log("handing player: " + player.ID);
			for (int j = 0; j < 3; j++)
			{
				tempCard = Deck.PopCardModel();
				player.Hand.addCard(tempCard);
				pcCards[player].DistributeCards(Deck,tempCard.def);

				//sort the hand inside the player class
				player.Hand.sort();
				//sort the card GameObject
				pcCards[player].SortCards(Deck, true);
				//Yielding the distrubiting cards (just for the animation) this values are the optmized ones
				yield return new WaitForSeconds(0.011f);

			}
			yield return new WaitForSeconds(0.22f);

		}
		for (int i = 0; i < model.Players.Length; i++)
		{
			player = model.getNextPlayer(player);
			Debug.Log("handing player: " + player.ID);
			for (int j = 0; j < 2; j++)
			{
				tempCard = Deck.PopCardModel();
				player.Hand.addCard(tempCard);
				pcCards[player].DistributeCards(Deck,tempCard.def);

				//sort the hand inside the player class
				player.Hand.sort();
				//sort the card GameObject
				pcCards[player].SortCards(Deck, true);

				//Yielding the distrubiting cards (just for the animation) this values are the optmized ones
				yield return new WaitForSeconds(0.011f);

			}
			player.Hand.sort();
			//sort the card GameObject
			pcCards[player].SortCards(Deck, true);	
			yield return new WaitForSeconds(0.2f);

		}
		setBidCard();
		displayCard = Deck.CreateCardAndMoveToPosition(tableCardsPositions[4].position, model.bidCard.def, Quaternion.identity, 1.3f);
		nGui.ShowBubble(pcCards[model.getNextPlayer(player)].handCardPosition, 6, 2);
		biddingEnumerator = startNetworkBidding().GetEnumerator();
		biddingEnumerator.MoveNext();
		PhotonNetwork.isMessageQueueRunning = true;
	}
	/// <summary>
	/// True while the bidding iterator waits on a bot's turn. TakeBidCard and TakeBidColor clear it
	/// when a bot bids, and PlayerLeftGame reads it to restart bidding.
	/// </summary>
	bool waitingForAI = false;
	/// <summary>
	/// Master only: tells every client to advance its bidding iterator by one step; used for bot
	/// passes.
	/// </summary>
	void ContinueBidding()
	{
		Debug.Log(">>>>>>>>>>> Offline mode " + PhotonNetwork.offlineMode);
		if (PhotonNetwork.isMasterClient)
			pv.RPC("_ContinueBidding",PhotonTargets.AllViaServer);
	}
	/// <summary>
	/// Advances this client's bidding iterator. All clients move in step because all receive the
	/// same RPC.
	/// </summary>
	[PunRPC]
	public void _ContinueBidding(){
		Debug.Log("RPCS working");
		biddingEnumerator.MoveNext();
	}

	/// <summary>
	/// Iterator with one step per bidding turn, eight turns in all. A human turn yields until a bid
	/// or pass RPC advances it. On a bot turn, the master either starts a take, Sun or color
	/// routine and ends the iterator, or schedules ContinueBidding as a pass. Other clients just
	/// wait for that RPC.
	/// </summary>
	IEnumerable<int>  startNetworkBidding(){

		isBidding = true;
		for (int i = 0; i < model.Players.Length * 2; i++)
		{
			biddingRound = i;
			Debug.Log("Bidder ID: "+model.currentPlayer.ID);
			if (model.CurrentPlayer.ID == myId) {
				// The first four turns bid on the shown card, with an extra flag for the dealer
				// and for the dealer's first non-teammate. The last four bid on a color.
				if (i > 3)
					nGui.ShowBidColor();
				else
					nGui.ShowBidCard((model.currentPlayer == model.CurrentDistributer) || (model.currentPlayer == model.getMyFirstNonTeamMate(model.CurrentDistributer)));
				nGui.StartTimer(pcCards[model.currentPlayer].handCardPosition);
				yield return i;
			}
			else if (model.CurrentPlayer.ID > 0 /*Player but not me*/) {
				nGui.StartTimer(pcCards[model.currentPlayer].handCardPosition);
				yield return i;
			} else {//AI
				nGui.StartTimer(pcCards[model.currentPlayer].handCardPosition);
				Debug.Log("Ai turn "+i);
				waitingForAI = true;
				if (PhotonNetwork.isMasterClient) {
					if (i<=3 && model.CurrentPlayer.hand.AiTakeCard()) {
						StartCoroutine(TakeBidCardRoutine(true));
						yield break;
					} else if (i<=3 && model.CurrentPlayer.hand.AiTakeSun()) {
						StartCoroutine(SunRoutine());
						yield break;
					} else if (i>3) {
						CardColor col;
						if ((col = model.CurrentPlayer.hand.AiTakeColor())!=CardColor.NONE) {
							StartCoroutine(TakeBidColorRoutine((byte)col));
							yield break;
						}
					}
					Invoke("ContinueBidding", 0.35f);
				}
				yield return i;
				// Once a bot's pass is confirmed, the pass is shown here and the turn moves on. A
				// human pass instead moves the turn in PassBidding before the iterator resumes.
				waitingForAI = false;
				nGui.ShowBubble(pcCards[model.CurrentPlayer].handCardPosition, 6, 4);
				nGui.StopTimer(pcCards[model.currentPlayer].handCardPosition);
				model.nextPlayer();
			}
		}
		// All eight turns passed: hands and card objects are cleared, and a new deal begins.
		foreach(Player p in model.Players) {
			p.Hand.reset();
			pcCards[p].Reset();
		}
		Debug.Log("Prepare from outside");
		model.prepareNextRound(false);
		isBidding = false;
		startGame ();
	}

	/// <summary>
	/// After the card is taken, each of the other three players in turn may call Sun. Bots always
	/// pass through ContinueBidding. If everyone passes, the taken card stands; a Sun call
	/// continues the game from Sun() instead.
	/// </summary>
	IEnumerable<int> startSunsBidding () {
		model.nextPlayer();
		for (int i = 0; i < model.Players.Length -1 ; i++)
		{
			biddingRound = 7 + i;
			Debug.Log("Bidder ID: "+model.currentPlayer.ID);
			if (model.CurrentPlayer.ID == myId) {
				nGui.ShowSunRound();
				nGui.StartTimer(pcCards[model.currentPlayer].handCardPosition);
				yield return i;
			}
			else if (model.CurrentPlayer.ID > 0 /*Player but not me*/) {
				nGui.StartTimer(pcCards[model.currentPlayer].handCardPosition);
				yield return i;
			} else {
				if (PhotonNetwork.isMasterClient)
					Invoke("ContinueBidding", 0.35f);
				nGui.StartTimer(pcCards[model.currentPlayer].handCardPosition);
				Debug.Log("Ai turn "+i);
				waitingForAI = true;
				yield return i;
				waitingForAI = false;
				nGui.ShowBubble(pcCards[model.CurrentPlayer].handCardPosition, 6, 4);
				nGui.StopTimer(pcCards[model.currentPlayer].handCardPosition);
				model.nextPlayer();
			}
			
		}
		BidCardChosenContinueGame ();
	}
	
	/// <summary>
	/// On the master, delays a bot's card take so the bid is visible, then runs the take and its
	/// broadcast.
	/// </summary>
	protected IEnumerator TakeBidCardRoutine(bool taken) {
		yield return new WaitForSeconds(0.7f);
		//if taken,take bidding if not pass this round to the remote player
		TakeBidCard (taken);
	}
	IEnumerator TakeBidColorRoutine(byte colorByte) {
		yield return new WaitForSeconds(0.35f);
		//if taken,take bidding if not pass this round to the remote player
		TakeBidColor (colorByte);
	}
	IEnumerator SunRoutine() {
		yield return new WaitForSeconds(0.35f);
		Sun ();
	}

	
	#region interface control
	/// <summary>
	/// Runs once on every client. The acting client, which is a local human or the master for a
	/// bot, relays the call to the others before applying it. Taking makes the bid card's color the
	/// trump and opens the Sun round; declining is a pass.
	/// </summary>
	[PunRPC]
	public void TakeBidCard(bool taken) {
		nGui.StopTimer(pcCards[model.currentPlayer].handCardPosition);
		if (model.CurrentPlayer.ID == myId || (model.CurrentPlayer.ID < 0 && PhotonNetwork.isMasterClient)) {
			nGui.HideMenus();
			pv.RPC("TakeBidCard", PhotonTargets.Others, taken);
		}
		if (model.CurrentPlayer.ID < 0)
			waitingForAI = false;
		if (taken)
		{
			model.CurrentPlayer.IsTaker = true;
			model.TrumpColor = model.BidCard.Color;
			SoundManager.PlaySFX("TakeSound",false,0f);
			nGui.ShowBubble(pcCards[model.CurrentPlayer].handCardPosition, 6, 3);
			biddingEnumerator = startSunsBidding().GetEnumerator();
			biddingEnumerator.MoveNext();
		}
		else
		{
			PassBidding();
		}
	}
	/// <summary>
	/// Color choice applied on this client only, with no RPC. NONE passes, and any other color
	/// makes the current player the taker with that trump.
	/// </summary>
	public virtual void TakeBidColor(CardColor color) {
		nGui.StopTimer(pcCards[model.CurrentPlayer].handCardPosition);
		nGui.HideMenus();
		
		if (color == CardColor.NONE)
		{
			SoundManager.PlaySFX("PassCard",false,0f);
			nGui.ShowBubble(HandCardPosition.SOUTH, 6, 4);
			nGui.StopTimer(pcCards[model.CurrentPlayer].handCardPosition);
			model.nextPlayer();
		}
		else
		{
			SoundManager.PlaySFX("TakeSound",false,0f);
			nGui.ShowBubble(HandCardPosition.SOUTH, 6, 3);
			nGui.ShowBubble(pcCards[model.CurrentPlayer].handCardPosition, 6, 3);
			model.CurrentPlayer.IsTaker = true;
			model.TrumpColor = color;
			BidCardChosenContinueGame();
		}

	}
	/// <summary>
	/// Byte form, so the color can travel as an RPC argument. It relays like TakeBidCard; NONE
	/// passes and any other color settles the bid.
	/// </summary>
	[PunRPC]
	public void TakeBidColor(byte colorByte) {
		nGui.StopTimer(pcCards[model.currentPlayer].handCardPosition);
		CardColor color = (CardColor) colorByte;
		Debug.Log("Taken color: " + color);
		if (model.CurrentPlayer.ID == myId || (model.CurrentPlayer.ID < 0 && PhotonNetwork.isMasterClient)) {
			nGui.HideMenus();
			pv.RPC("TakeBidColor", PhotonTargets.Others, (byte)color);
		}
		if (model.CurrentPlayer.ID < 0)
			waitingForAI = false;
		if (color != CardColor.NONE) {
			model.CurrentPlayer.IsTaker = true;
			model.TrumpColor = color;
			BidCardChosenContinueGame();
			SoundManager.PlaySFX("TakeSound",false,0f);
			nGui.ShowBubble(pcCards[model.CurrentPlayer].handCardPosition, 6, 3);
		} else {
			PassBidding();
		}
	}
	
	/// <summary>
	/// Shows the pass, moves the turn, then resumes whichever bidding iterator is current.
	/// </summary>
	[PunRPC]
	protected void PassBidding() {
		SoundManager.PlaySFX("PassCard",false,0f);
		nGui.ShowBubble(pcCards[model.CurrentPlayer].handCardPosition, 6, 4);
		nGui.StopTimer(pcCards[model.currentPlayer].handCardPosition);
		model.nextPlayer();
		biddingEnumerator.MoveNext();
	}

	/// <summary>
	/// Runs the pass on the other clients, then here.
	/// </summary>
	public void GlobalPassBidding() {
		pv.RPC("PassBidding", PhotonTargets.Others);
		PassBidding();
	}
	
	/// <summary>
	/// The current player takes with no trump. A local human relays the call, or the master relays
	/// it for a bot.
	/// </summary>
	[PunRPC]
	public void Sun()
	{
		if (model.CurrentPlayer.ID == myId || (model.CurrentPlayer.ID < 0 && PhotonNetwork.isMasterClient))
			pv.RPC("Sun", PhotonTargets.Others);
		nGui.StopTimer(pcCards[model.currentPlayer].handCardPosition);
		model.CurrentPlayer.IsTaker = true;
		model.TrumpColor = CardColor.NONE;
		BidCardChosenContinueGame();
		SoundManager.PlaySFX("TakeSound",false,0f);
		nGui.ShowBubble(pcCards[model.CurrentPlayer].handCardPosition, 6, 1);
	}
	/// <summary>
	/// The current player's teammate becomes the taker with no trump; only a local human relays
	/// this call.
	/// </summary>
	[PunRPC]
	public void Ashkel()
	{
		if (model.CurrentPlayer.ID == myId)
			pv.RPC("Ashkel", PhotonTargets.Others);
		nGui.StopTimer(pcCards[model.currentPlayer].handCardPosition);
		model.getMyTeamMate(model.CurrentPlayer).IsTaker = true;
		model.TrumpColor = CardColor.NONE;
		BidCardChosenContinueGame();
		SoundManager.PlaySFX("TakeSound",false,0f);
		nGui.ShowBubble(pcCards[model.CurrentPlayer].handCardPosition, 6, 6);
	}
	#endregion
	/// <summary>
	/// Starts a local double request at the current factor.
	/// </summary>
	public void Double(bool opened = true)
	{
		Double(doubleFactor, false, null);
	}
	/// <summary>
	/// A local call broadcasts the request with this client's ID and returns, and every client, the
	/// sender included, then applies it. Raises are allowed up to factor 5 in trump games, and only
	/// from 2 to 3 with no trump. After a raise, factors 3 and 5 pass the reply to the taker and 4
	/// to the doubler, each with a 10 s timer.
	/// </summary>
	[PunRPC]
	public void Double(int currentDoubleFactor, bool networked = false, int? id = null)
	{
		// don't do anything if doubling has been canceled or I can't double but didn't obtain an id above
		if (doublingCanceled || (!iCanDouble && !id.HasValue))
			return;
		// don't double if I can't double and I didn't receive an rpc
		if (id == myId || !id.HasValue)
			iCanDouble = false;
		if (!networked)
		{
			pv.RPC("Double", PhotonTargets.AllViaServer, currentDoubleFactor, true, myId);
			return;
		}
		else if ((model.trumpColor != CardColor.NONE && doubleFactor < 5) || (model.trumpColor == CardColor.NONE && doubleFactor == 2))
		{
			// If two opponents double at the same moment, both send factor 2; only the first to
			// arrive raises it, and the other is ignored.
			if (doubleFactor > currentDoubleFactor)
				return;
			doublesPassed = 0;
			doubleFactor++;
			if (doubler == null) {
				doubler = playerById[id.Value];
				nGui.StopTimer(pcCards[model.getMyTeamMate(doubler)].handCardPosition);
			}
			nGui.StopTimer(pcCards[doubler].handCardPosition);
			nGui.StopTimer(pcCards[model.Taker].handCardPosition);
			Player currentPlayer = doubleFactor == 3 || doubleFactor == 5 ? model.Taker : doubler;
			nGui.HideMenus();
			nGui.StartTimer(pcCards[currentPlayer].handCardPosition, 10);
			string choice = string.Empty;
			// The label comes from doubleFactor - 1, so the first double, from 2 to 3, shows
			// Double, and the raise to 4 shows Triple.
			switch(doubleFactor-1) {
			case 2: choice = I2.Loc.LocalizationManager.GetTermTranslation("Double"); break;
			case 3: choice = I2.Loc.LocalizationManager.GetTermTranslation("Triple"); break;
			case 4: choice = I2.Loc.LocalizationManager.GetTermTranslation("Quadruple"); break;
			case 5: choice = I2.Loc.LocalizationManager.GetTermTranslation("Gahwa"); break;
			default: break;
			}
			nGui.ShowBubble(pcCards[playerById[id.Value]].handCardPosition, ArabicSupport.ArabicFixer.Fix(choice));
			if (playerById[myId] == currentPlayer)
				nGui.ShowDouble(doubleFactor);
			else {
				// When a bot must answer, the master makes it pass after 0.35 s.
				if (currentPlayer.ID <= -1 && PhotonNetwork.isMasterClient) {
					StartCoroutine(PassDoubleRoutine(false, currentPlayer.ID));
					return;
				}
				nGui.ShowDouble(doubleFactor, false);
			}
			// Allow doubling again because we are finished
			if (id == myId)
				iCanDouble = true;
		}
		else
		{
			// Past the cap, the factor is set to 6, doubling closes and the second deal starts.
			nGui.StopTimer(pcCards[doubler].handCardPosition);
			nGui.StopTimer(pcCards[model.Taker].handCardPosition);
			nGui.HideMenus();
			doubleFactor = 6;
			isDoubling = false;
			PhotonNetwork.isMessageQueueRunning = false;
			StartCoroutine(distributeCardsSecondRound());
		}
	}
	/// <summary>
	/// Gives a bot's pass a visible pause before it is broadcast.
	/// </summary>
	IEnumerator PassDoubleRoutine(bool networked = false, int? id = null) {
		yield return new WaitForSeconds(0.35f);
		PassDouble(networked, id);
	}
	/// <summary>
	/// A local call broadcasts the pass with the given bot ID or this client's own ID. On receipt,
	/// every client counts the pass, plus one more when the passer's teammate is a bot. Two passes,
	/// or any pass after a raise, end doubling and start the second deal. Example: at factor 2 with
	/// two human opponents, the first pass leaves the count at 1 and the second ends doubling.
	/// </summary>
	[PunRPC]
	public void PassDouble(bool networked = false, int? id = null)
	{

		// don't do anything if doubling has been canceled or I can't double but didn't obtain an id above
		if (doublingCanceled || (!iCanDouble && !id.HasValue))
			return;
		// don't double if I can't double and I didn't receive an rpc
		if (id == myId || !id.HasValue)
			iCanDouble = false;
		if (!networked)
		{
			pv.RPC("PassDouble", PhotonTargets.AllViaServer, true, id ?? myId);
		}
		else
		{
			Player pl = playerById[id.Value];
			// hide menus
			if (pl.ID == myId) {
				nGui.HideMenus();
			}

			nGui.ShowBubble(pcCards[pl].handCardPosition, 6, 4);
			nGui.StopTimer(pcCards[pl].handCardPosition);
			doublesPassed++;

			if (model.getMyTeamMate(pl).ID < 0) {
				doublesPassed++;
				if (doublesPassed == 2 && doubleFactor == 2)
					nGui.ShowBubble(pcCards[model.getMyTeamMate(pl)].handCardPosition, 6, 4);
			}
			Debug.Log("autopass");
			Debug.Log(doublesPassed);
			Debug.Log(isDoubling);
			Debug.Log(pl.ID);
			Debug.Log(doubleFactor);
			if (doublesPassed >= 2 || (doubleFactor>2))
			{
				isDoubling = false;
				nGui.HideMenus();
				PhotonNetwork.isMessageQueueRunning = false;
				StartCoroutine(distributeCardsSecondRound());
			}
		}
	}
	
	/// <summary>
	/// Settles the bid: the factor returns to 2, bidding state is cleared, and the trump is passed
	/// to the pile and shown. When doubling applies, each opponent of the taker either gets a 15 s
	/// timer or, as a bot, counts as an immediate pass, and the taker's team sees the double menu
	/// inactive. If both opponents are bots, or doubling does not apply, the second deal starts at
	/// once.
	/// </summary>
	void BidCardChosenContinueGame()
	{
		doubleFactor = 2;
		isBidding = false;
		biddingRound=-1;
		model.Table.Pile.DecideTrumpColor(model.TrumpColor);
		ChangeTrumpImg(model.TrumpColor);
		if (model.trumpColor != CardColor.NONE || ((model.firstTeam.score != null && model.firstTeam.score >= 100 && model.secondTeam.score != null && model.secondTeam.score < 100) ||
			                                          (model.firstTeam.score != null && model.firstTeam.score < 100 && model.secondTeam.score != null && model.secondTeam.score >= 100))) {//a trump game, or a sun game where only one team has reached 100
			isDoubling = true;
			doubler = null;
			doublesPassed = 0;
			doublingCanceled = false;
			iCanDouble = true;
			if (model.getMyOppositeTeam(model.Taker).firstPlayer.ID<0)
				doublesPassed++;
			else
				nGui.StartTimer(pcCards[model.getMyOppositeTeam(model.Taker).firstPlayer].handCardPosition, 15);
			if (model.getMyOppositeTeam(model.Taker).secondPlayer.ID<0)
				doublesPassed++;
			else
				nGui.StartTimer(pcCards[model.getMyOppositeTeam(model.Taker).secondPlayer].handCardPosition, 15);
			if (model.getTeam(playerById[myId]) != model.getTeam(model.Taker))
				nGui.ShowDouble(doubleFactor);
			else
				nGui.ShowDouble(doubleFactor, false);
			if (doublesPassed >= 2) {
				isDoubling = false;
				nGui.HideMenus();
				PhotonNetwork.isMessageQueueRunning = false; 
				StartCoroutine(distributeCardsSecondRound());
			} return;
		}
		PhotonNetwork.isMessageQueueRunning = false;
		StartCoroutine(distributeCardsSecondRound());
	}
	
	
	
	/// <summary>
	/// Completes the hands, starting after the dealer. The taker gets the bid card and two more
	/// cards, and everyone else gets three, so 11 more cards are popped after the first deal's 21.
	/// Hands are sorted by trump and project choices reset to 0. The player after the dealer then
	/// leads.
	/// </summary>
	protected internal virtual IEnumerator distributeCardsSecondRound()
	{
		PhotonNetwork.isMessageQueueRunning = true;
		CardModel tempCard = null;
		Player player = model.CurrentDistributer;
		for (int i = 0; i < model.Players.Length; i++) {

			player = model.getNextPlayer(player);
			if (player.Equals(model.Taker))
			{
				player.Hand.addCard(model.BidCard);
				pcCards[player].DistributeCards(Deck,model.bidCard.def);
				//Bidding is completed now, so i should sort cards by the trump color
				player.Hand.sort(model.TrumpColor);
				pcCards[player].SortCards(Deck, true);
				// The displayed bid card flies to the taker's hand slot and is destroyed when it
				// lands.
				displayCard.SetFlyTarget(displayCard.transform.position,pcCards[model.Taker].pos.position,0.11f,0.1f,()=>{
					Destroy(displayCard.gameObject);
					displayCard = null;
				});
				yield return new WaitForSeconds(0.011f);		
				
				model.BidCard = null;
				//distribuite the second round
				for (int j = 0; j < 2; j++) {
					tempCard = Deck.PopCardModel();
					player.Hand.addCard(tempCard);
					pcCards[player].DistributeCards(Deck,tempCard.def);
					player.Hand.sort(model.TrumpColor);
					pcCards[player].SortCards(Deck,true);
					//Yielding the distrubiting cards (just for the animation) this values are the optmized ones
					yield return new WaitForSeconds(0.011f);	
				}

				yield return new WaitForSeconds(0.22f);
				
				
			} else {//if the player isnt the taker
				for (int j = 0; j < 3; j++) {
					tempCard = Deck.PopCardModel();
					player.Hand.addCard(tempCard);
					pcCards[player].DistributeCards(Deck,tempCard.def);
					player.Hand.sort(model.TrumpColor);
					pcCards[player].SortCards(Deck,true);					
					yield return new WaitForSeconds(0.011f);					
				}
				yield return new WaitForSeconds(0.22f);
				
				
			}
			player.Hand.sort(model.TrumpColor);
			pcCards[player].SortCards(Deck,true);
			//Reset the selected projects to 0
			player.hand.selectedSira = player.hand.selected50 = player.hand.selected100 = player.hand.selected400 = 0;
			yield return new WaitForSeconds(0.2f);
				
			

		}
		//Bidding is finished;
		gamePlaying = true;
		Debug.Log("Dist: " + pcCards[model.CurrentDistributer].handCardPosition);
		model.CurrentPlayer = model.getNextPlayer(model.CurrentDistributer);
		Debug.Log("CP: " + pcCards[model.CurrentPlayer].handCardPosition);
		nGui.ShowProjects();
		
		PhotonNetwork.isMessageQueueRunning = false;
		StartCoroutine(_Play());
		

	}
	
	
	protected void InitTable(){
		ChangeTrumpImg(null);
		ViewTableScore ();
	}
	/// <summary>
	/// Looks up the four score labels by fixed names under UI Root, GameNGUI and Table. Their order
	/// sets the indices that Update and ChangeTableTotalScore write to.
	/// </summary>
	protected void ViewTableScore(){
		Transform table = GameObject.Find ("UI Root").transform.Find ("GameNGUI").Find ("Table");
		tableScoreText = new UILabel[4];
		tableScoreText [0] = table.Find ("ScoreUs").gameObject.GetComponent<UILabel> ();
		tableScoreText [1] = table.Find ("ScoreThem").gameObject.GetComponent<UILabel> ();
		tableScoreText [2] = table.Find ("TotalUs").gameObject.GetComponent<UILabel> ();
		tableScoreText [3] = table.Find ("TotalThem").gameObject.GetComponent<UILabel> ();
	}
	/// <summary>
	/// null shows None and CardColor.NONE shows Sun. Any other color shows its enum name with only
	/// the first letter kept uppercase. The taker's slot is passed when a taker exists.
	/// </summary>
	protected void ChangeTrumpImg(CardColor? color)
	{
		string trumpColor = "None";
		if (color.HasValue) {
			if (color == CardColor.NONE) {
				trumpColor = "Sun";
			} else {
				trumpColor = color.ToString ();
				trumpColor = trumpColor[0] + trumpColor.Substring(1).ToLower();
			}
		}
		nGui.SetTrump(trumpColor,model.Taker!=null?pcCards[model.Taker].handCardPosition:HandCardPosition.NONE);
	}
	#region new game
	//this is only for the host
	Card displayCard;
	/// <summary>
	/// Removes any leftover bid card display. The master then shuffles and sends ReceiveNewDeck via
	/// the server to every client, itself included.
	/// </summary>
	public void startGame ()
	{
		if (displayCard!=null) {
			Destroy(displayCard.gameObject);
		}
		displayCard = null;
		if (PhotonNetwork.isMasterClient) {
			Deck.Initialize();
			Deck.Reset();
			int [] swaps = Deck.Shuffle ();
			pv.RPC("ReceiveNewDeck", PhotonTargets.AllViaServer, UnityConstants.ConvertIntArrayToString (swaps));
		}
	}
	public void SendRematch() {
		pv.RPC("Rematch", PhotonTargets.AllViaServer);
	}
	/// <summary>
	/// Counts rematch requests in network games; at four, the display and the counter reset to 0.
	/// </summary>
	[PunRPC]
	public void Rematch() {
		if (GlobalGameObject.game.networkGame) {
			rematchStatus++;
			((NetworkSceneNGUIBehaviour)nGui).UpdateRematchStatus(rematchStatus);
			if (rematchStatus == 4) {
				((NetworkSceneNGUIBehaviour)nGui).UpdateRematchStatus(0);
				rematchStatus = 0;
			}
		}
	}

	/// <summary>
	/// Only the PlayAgain message is handled; it starts a new deal.
	/// </summary>
	public void OnButton(string msg) {

		switch(msg) {
		case "PlayAgain":
			startGame();
			break;
		default: break;
		}
		
	}
	#endregion
	#region Score Methods

	/// <summary>
	/// Scores each team's trick stack under the current trump, taking the next player's team as the
	/// other team.
	/// </summary>
	protected void ChangeTableTrickScore ()
	{
		Player localPlayer = playerById [myId];
		
		usScore = referee.GetCardStackScore (model.getTeam (localPlayer),model.TrumpColor);
		themScore = referee.GetCardStackScore (model.getTeam (model.getNextPlayer (localPlayer)),model.TrumpColor);
		
	}
	
	//Used if the game isnt networked or its networked but the host wants to reset the game : both passes the call to its self;
	public virtual void ResetScores(){
		// Clears both team totals, refreshes the labels, and starts a new round log.
		model.firstTeam.resetScore ();
		model.secondTeam.resetScore ();
		ChangeTableTotalScore ();
		tableRoundScore = new TableRoundScore ();
	}
	/// <summary>
	/// Zeroes both trick counters and their animated values, records the team totals in
	/// tableRoundScore, and writes the totals to labels 2 and 3.
	/// </summary>
	protected void ChangeTableTotalScore ()
	{
		Player localPlayer = playerById [myId];
		Team usTeam = model.getTeam (localPlayer);
		Team themTeam = model.getTeam (model.getNextPlayer (localPlayer));
		newUsScore = newThemScore = usScore = themScore = 0;
		tableRoundScore.AddScore(usTeam.Score.Value, themTeam.Score.Value);
		tableScoreText [0].text = "0";
		tableScoreText [1].text = "0";
		tableScoreText [2].text = "" + usTeam.Score;
		tableScoreText [3].text = "" + themTeam.Score;
	}
	#endregion
	#endregion
}
