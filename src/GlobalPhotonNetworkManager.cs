using UnityEngine;
using KiiCorp.Cloud.Storage;

/// <summary>
/// Keeps the client connected to Photon outside the game scene (the game scene's
/// GameNetworkManager runs its own room), publishes the local player's profile as player
/// properties under the Kii user id as player name, keeps the friends' online state current, and
/// makes and joins the rooms of friend invites. Returning from the game scene leaves its room and
/// offline mode.
/// </summary>
public class GlobalPhotonNetworkManager : MonoBehaviour {

	public delegate void RoomCallback(string roomId);

	public string gameVersion = "1.0";
	/// <summary>
	/// Seconds between two refreshes of the connection, the player properties and the friends.
	/// </summary>
	public float refreshInterval = 5;

	/// <summary>
	/// A friend invite waits in its room for the friend.
	/// </summary>
	public bool invitingFriend;

	RoomCallback inviteCallback;
	RoomCallback acceptCallback;

	public bool connected {
		get { return PhotonNetwork.connected && !PhotonNetwork.offlineMode; }
	}

	bool InGameScene {
		get { return FindObjectOfType(typeof(GameNetworkManager)) != null; }
	}

	void Start() {
		Refresh();
		InvokeRepeating("Refresh", refreshInterval, refreshInterval);
	}

	void OnLevelWasLoaded(int level) {
		if (InGameScene)
			return;
		if (PhotonNetwork.inRoom)
			PhotonNetwork.LeaveRoom();
		if (PhotonNetwork.offlineMode)
			PhotonNetwork.offlineMode = false;
		Refresh();
	}

	void OnConnectedToMaster() {
		Refresh();
	}

	void Refresh() {
		if (PhotonNetwork.offlineMode || InGameScene)
			return;
		if (!PhotonNetwork.connected) {
			PhotonNetwork.ConnectUsingSettings(gameVersion);
			return;
		}
		SetPlayerProperties();
		GameFriendNotificationManager friends = GlobalGameObject.game.friNotiManager;
		if (friends != null && friends.friendIds.Count > 0)
			PhotonNetwork.FindFriends(friends.friendIds.ToArray());
	}

	/// <summary>
	/// The profile that other players read from this player's custom properties.
	/// </summary>
	public void SetPlayerProperties() {
		GlobalGameObject game = GlobalGameObject.game;
		if (KiiUser.CurrentUser != null)
			PhotonNetwork.playerName = KiiUser.CurrentUser.ID;
		ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
		properties["name"] = game.userName;
		properties["avatarIndex"] = game.storeManager.AvatarIndex;
		properties["level"] = game.experienceManager.Level;
		properties["elo"] = game.elo;
		properties["lastRank"] = game.profileManager.LastRank;
		properties["highestRank"] = game.profileManager.HighestRank;
		properties["money"] = game.moneyManager.Money;
		properties["totalExp"] = game.experienceManager.TotalExp;
		properties["noGames"] = game.profileManager.NoGames;
		properties["gamesWon"] = game.profileManager.GamesWon;
		properties["highestElo"] = game.highestElo;
		PhotonNetwork.player.SetCustomProperties(properties);
	}

	void OnUpdatedFriendList() {
		GameFriendNotificationManager friends = GlobalGameObject.game.friNotiManager;
		if (friends == null)
			return;
		friends.onlineFriends.Clear();
		foreach (FriendInfo friend in PhotonNetwork.Friends) {
			if (friend.IsOnline)
				friends.onlineFriends.Add(friend.Name);
		}
	}

	/// <summary>
	/// Makes a hidden room for a game with the friend; callback gets its name, or null when it
	/// cannot be made. The game scene loads when the friend joins.
	/// </summary>
	public void InviteFriendToRoom(string friendId, RoomCallback callback) {
		if (!connected) {
			callback(null);
			return;
		}
		invitingFriend = true;
		inviteCallback = callback;
		PhotonNetwork.CreateRoom(null, GameNetworkManager.NewRoomOptions(false), null);
	}

	public void CancelInvite() {
		invitingFriend = false;
		inviteCallback = null;
		if (PhotonNetwork.inRoom)
			PhotonNetwork.LeaveRoom();
	}

	/// <summary>
	/// Joins the inviter's room; callback gets the room name, or null when the join fails. On
	/// success the game scene loads.
	/// </summary>
	public void AcceptInvite(string roomId, RoomCallback callback) {
		if (!connected) {
			callback(null);
			return;
		}
		acceptCallback = callback;
		PhotonNetwork.JoinRoom(roomId);
	}

	void OnJoinedRoom() {
		RoomCallback callback = (inviteCallback != null) ? inviteCallback : acceptCallback;
		if (callback == null)
			return;
		if (acceptCallback != null) {
			GlobalGameObject.game.networkGame = true;
			GlobalGameObject.game.LoadScene("GameScene");
		}
		inviteCallback = acceptCallback = null;
		callback(PhotonNetwork.room.name);
	}

	void OnPhotonCreateRoomFailed(object[] codeAndMsg) {
		if (inviteCallback != null) {
			RoomCallback callback = inviteCallback;
			CancelInvite();
			callback(null);
		}
	}

	void OnPhotonJoinRoomFailed(object[] codeAndMsg) {
		if (acceptCallback != null) {
			RoomCallback callback = acceptCallback;
			acceptCallback = null;
			callback(null);
		}
	}

	void OnPhotonPlayerConnected(PhotonPlayer player) {
		if (invitingFriend && !InGameScene) {
			invitingFriend = false;
			NetworkLoadingBehaviour.Instance.EndLoading();
			GlobalGameObject.game.LoadScene("GameScene");
		}
	}
}
