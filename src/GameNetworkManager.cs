using UnityEngine;

/// <summary>
/// Puts the game scene in a room and starts the game there. A game against the computer runs in
/// PUN's offline mode in a room of its own; an online game joins a random room of the chosen
/// level or makes one (or keeps the friend's room joined in the menu). The master client waits
/// waitForPlayers seconds for others, then deals; bots take the empty seats. A player who leaves
/// is replaced by a bot.
/// </summary>
public class GameNetworkManager : MonoBehaviour {

	public bool gameStarted;
	public float waitForPlayers = 3;

	GameNetworkController controller;

	void Awake() {
		controller = GetComponent<GameNetworkController>();
	}

	void Start() {
		PhotonNetwork.isMessageQueueRunning = true;
		if (PhotonNetwork.inRoom) {
			OnJoinedRoom();
		} else if (GlobalGameObject.game.networkGame || PhotonNetwork.offlineMode) {
			if (PhotonNetwork.connected)
				OnConnectedToMaster();
			else
				PhotonNetwork.ConnectUsingSettings(GlobalGameObject.game.photonManager.gameVersion);
		} else if (PhotonNetwork.connected) {
			// Offline mode can start only once the client is disconnected.
			PhotonNetwork.Disconnect();
		} else {
			PhotonNetwork.offlineMode = true;
		}
	}

	/// <summary>
	/// The options of a new game room: the game id, the maker's elo and the skill level, the last
	/// two shown to the lobby.
	/// </summary>
	public static RoomOptions NewRoomOptions(bool visible) {
		RoomOptions options = new RoomOptions();
		options.MaxPlayers = 4;
		options.IsVisible = visible;
		options.IsOpen = true;
		options.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable();
		options.CustomRoomProperties[RoomProperty.GameId] = System.Guid.NewGuid().ToString("N");
		options.CustomRoomProperties[RoomProperty.Elo] = GlobalGameObject.game.elo;
		options.CustomRoomProperties[RoomProperty.SkillLevel] = GlobalGameObject.game.skillLevel;
		options.CustomRoomPropertiesForLobby = new string[] {RoomProperty.Elo, RoomProperty.SkillLevel};
		return options;
	}

	void OnDisconnectedFromPhoton() {
		if (!GlobalGameObject.game.networkGame && !PhotonNetwork.offlineMode)
			PhotonNetwork.offlineMode = true;
	}

	void OnConnectedToMaster() {
		if (PhotonNetwork.inRoom)
			return;
		if (PhotonNetwork.offlineMode) {
			PhotonNetwork.CreateRoom(null, NewRoomOptions(false), null);
		} else if (GlobalGameObject.game.networkGame) {
			ExitGames.Client.Photon.Hashtable expected = new ExitGames.Client.Photon.Hashtable();
			expected[RoomProperty.SkillLevel] = GlobalGameObject.game.skillLevel;
			PhotonNetwork.JoinRandomRoom(expected, 4);
		}
	}

	void OnPhotonRandomJoinFailed(object[] codeAndMsg) {
		PhotonNetwork.CreateRoom(null, NewRoomOptions(true), null);
	}

	void OnJoinedRoom() {
		controller.gameId = (string)PhotonNetwork.room.customProperties[RoomProperty.GameId];
		GlobalGameObject.game.photonManager.SetPlayerProperties();
		if (PhotonNetwork.isMasterClient)
			Invoke("StartGame", PhotonNetwork.offlineMode ? 0 : waitForPlayers);
	}

	void OnPhotonPlayerConnected(PhotonPlayer player) {
		if (PhotonNetwork.isMasterClient && PhotonNetwork.room.playerCount == 4) {
			CancelInvoke();
			StartGame();
		}
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer player) {
		if (gameStarted)
			controller.PlayerLeftGame(player.ID);
	}

	void StartGame() {
		if (gameStarted)
			return;
		gameStarted = true;
		PhotonNetwork.room.open = false;
		PhotonNetwork.room.visible = false;
		controller.CreateDeck();
	}
}
