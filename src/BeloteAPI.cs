using System;
using System.Collections.Generic;
using System.Globalization;
using KiiCorp.Cloud.Storage;
using KiiCorp.Cloud.Messaging;
using JsonOrg;
using UnityEngine;

/// <summary>
/// The game's server API. Each call runs the Kii server code entry named after it with JSON
/// arguments, as the signed-in user, and answers on a later frame with what the entry returned.
/// A failed call always answers with an error (code -1 when the server could not be reached);
/// where the callback takes only a string or a bool, a failure gives null or false.
/// Pushes that reach the signed-in user raise the On... events once ListenForPushes was called.
/// </summary>
public class BeloteAPI
{
	#region Types

	/// <summary>
	/// Why a call failed. Codes the game tests: 0 avatar not owned, 7 already a friend, 8 user not
	/// found, 9 gift requests blocked, 10 friend requests blocked, 11 the Facebook account is linked
	/// to another account; -1 the server could not be reached or answered nonsense.
	/// </summary>
	public class BeloteAPIError
	{
		public int code;
		public string message;

		public BeloteAPIError(int code, string message)
		{
			this.code = code;
			this.message = message;
		}

		public override string ToString()
		{
			return "BeloteAPIError " + code + ": " + message;
		}
	}

	/// <summary>
	/// A user as the server sends it. Another user's profile holds only the public fields (id to
	/// gamesLost); the lists are then empty.
	/// </summary>
	public class BeloteAPIUser
	{
		public string name;
		public int money;
		/// <summary>Total experience (GameExperienceManager works out the level).</summary>
		public int exp;
		public int elo;
		public int highestElo;
		public int lastRank;
		public int highestRank;
		public int activeAvatar;
		public int noGames;
		public int gamesWon;
		public int gamesLost;

		public string shortCode = string.Empty;
		public string fbid = string.Empty;
		public string note = string.Empty;
		public string[] friendIds = new string[0];
		public List<int> chatOwned = new List<int>();
		public List<int> cardsOwned = new List<int>();
		public List<int> avatarsOwned = new List<int>();
		public List<int> packsActive = new List<int>();
		public int freeCards;
		public int freeAvatar;
		public DateTime boosterDate = DateTime.Now;
		public DateTime moneyBoosterDate = DateTime.Now;
		public bool friendRequestsBlocked;
		public bool giftRequestsBlocked;
	}

	/// <summary>A row of a leaderboard.</summary>
	public class LeaderboardUser
	{
		public string id;
		public string name;
		public int activeAvatar;
		public int elo;
	}

	/// <summary>The answer of the calls that send back the caller (or the asked user).</summary>
	public class UserDataResponse
	{
		public BeloteAPIError error;
		public BeloteAPIUser user;
	}

	/// <summary>What a reported game changed besides the user.</summary>
	public class GameResultResponse : UserDataResponse
	{
		public int expReward;
		public int eloReward;
	}

	public class WinGameResponse : GameResultResponse
	{
		public int moneyReward;
	}

	/// <summary>eloReward is the elo lost.</summary>
	public class LoseGameResponse : GameResultResponse
	{
	}

	public class CheckDailyBonusResponse
	{
		public BeloteAPIError error;
		public bool canClaim;
		public int previousBonus;
		public int currentBonus;
		public int nextBonus;
	}

	/// <summary>money is the new balance.</summary>
	public class ClaimDailyBonusResponse
	{
		public BeloteAPIError error;
		public int money;
	}

	/// <summary>The players ranked just above (beforeMe, best first) and just below (afterMe) the caller.</summary>
	public class SurroundingLeaderboardResponse
	{
		public BeloteAPIError error;
		public List<LeaderboardUser> beforeMe = new List<LeaderboardUser>();
		public List<LeaderboardUser> afterMe = new List<LeaderboardUser>();
	}

	public class TopLeaderboardResponse
	{
		public BeloteAPIError error;
		public List<LeaderboardUser> topPlayers = new List<LeaderboardUser>();
	}

	/// <summary>The caller's data, its notifications (newest first) and the app version the server expects.</summary>
	public class MyDataResponse : UserDataResponse
	{
		public List<NGuiNotification> notifications = new List<NGuiNotification>();
		public string version;
	}

	public delegate void APICallback<T>(T response);

	public delegate void PushHandler(PushToUserMessage message);

	#endregion

	#region Push events

	/// <summary>A friend request of ours was accepted; the payload's "relatedUser" is the new friend.</summary>
	public event PushHandler OnFriendAccept;
	public event PushHandler OnReceivedGift;
	public event PushHandler OnFriendRequest;
	public event PushHandler OnAskedForHelp;
	/// <summary>A friend invites us to a game (payload: "roomId", "level", "bid", "senderName").</summary>
	public event PushHandler OnGameInvite;
	public event PushHandler OnGameRefuse;

	/// <summary>The api whose events the pushes raise; only one listens at a time.</summary>
	private static BeloteAPI listening;

	/// <summary>
	/// From now on pushes to the signed-in user raise this api's events (and no other api's).
	/// </summary>
	public void ListenForPushes() {
		if (listening != null) {
			KiiPushReceiver.MessageReceived -= listening.ReceivePush;
		}
		listening = this;
		KiiPushReceiver.MessageReceived += ReceivePush;
	}

	/// <summary>
	/// Removes every handler of the push events that belongs to the listener, its lambdas included,
	/// so a replaced manager no longer hears pushes.
	/// </summary>
	public void RemoveListener(object listener) {
		OnFriendAccept = Without(OnFriendAccept, listener);
		OnReceivedGift = Without(OnReceivedGift, listener);
		OnFriendRequest = Without(OnFriendRequest, listener);
		OnAskedForHelp = Without(OnAskedForHelp, listener);
		OnGameInvite = Without(OnGameInvite, listener);
		OnGameRefuse = Without(OnGameRefuse, listener);
	}

	private static PushHandler Without(PushHandler handlers, object listener) {
		if (handlers == null || listener == null) {
			return handlers;
		}
		foreach (Delegate d in handlers.GetInvocationList()) {
			if (d.Target == listener) {
				handlers = (PushHandler)Delegate.Remove(handlers, d);
			}
		}
		return handlers;
	}

	/// <summary>
	/// A push the server made from a notification (friend request, accept, gift, help) carries it
	/// under "notification": it is handed on as the game's own notification JSON under
	/// "stringifiedData", like the pushes players send each other (invites, refusals).
	/// </summary>
	private void ReceivePush(PushToUserMessage message) {
		JsonObject json = message.ToJson();
		if (!json.Has("stringifiedData") && json.Has("notification")) {
			NGuiNotification notification = ReadNotification(json.GetJsonObject("notification"));
			string text = UnityConstants.ConvertNGuiNotificationToJsonObject(notification).ToString();
			message = new PushToUserMessage(message.KiiTopic, new JsonObject().Put("stringifiedData", text));
		}

		PushHandler handlers = null;
		switch (message.KiiTopic.Name) {
		case "FriendAccept":
			handlers = OnFriendAccept;
			break;
		case "Gift":
			handlers = OnReceivedGift;
			break;
		case "FriendRequest":
			handlers = OnFriendRequest;
			break;
		case "AskedForHelp":
			handlers = OnAskedForHelp;
			break;
		case "GameInvite":
			handlers = OnGameInvite;
			break;
		case "GameRefuse":
			handlers = OnGameRefuse;
			break;
		}
		if (handlers != null) {
			handlers(message);
		} else {
			Debug.Log("Push " + message.KiiTopic.Name + " has no listener");
		}
	}

	#endregion

	#region Games

	/// <summary>
	/// Reports a won online game. The stake is the one of GlobalGameObject.game.skillLevel
	/// (GameConstants.levels); the server adds the coins, exp and elo it works out from it.
	/// </summary>
	public void WinGame(string gameId, int ourScore, int theirScore, int theirRank, int myRank, int roundsPlayed, APICallback<WinGameResponse> callback) {
		ReportGame("WinGame", GameArgs(gameId, ourScore, theirScore, theirRank, myRank, roundsPlayed), new WinGameResponse(), callback);
	}

	/// <summary>Reports a lost online game; the server takes the stake's bid and adds exp, and takes elo.</summary>
	public void LoseGame(string gameId, int ourScore, int theirScore, int theirRank, int myRank, int roundsPlayed, APICallback<LoseGameResponse> callback) {
		ReportGame("LoseGame", GameArgs(gameId, ourScore, theirScore, theirRank, myRank, roundsPlayed), new LoseGameResponse(), callback);
	}

	private void ReportGame<T>(string entry, JsonObject args, T response, APICallback<T> callback) where T : GameResultResponse {
		Run(entry, args, delegate(JsonObject reply, BeloteAPIError error) {
			response.error = error;
			if (error == null) {
				response.error = Read(delegate() {
					response.user = ReadUser(reply.GetJsonObject("user"));
					response.expReward = reply.GetInt("expReward");
					response.eloReward = reply.GetInt("eloReward");
					WinGameResponse win = response as WinGameResponse;
					if (win != null) {
						win.moneyReward = reply.GetInt("moneyReward");
					}
				});
			}
			Answer(callback, response);
		});
	}

	private JsonObject GameArgs(string gameId, int ourScore, int theirScore, int theirRank, int myRank, int roundsPlayed) {
		int level = GlobalGameObject.game != null ? GlobalGameObject.game.skillLevel : 0;
		JsonObject args = new JsonObject()
			.Put("ourScore", ourScore).Put("theirScore", theirScore)
			.Put("theirRank", theirRank).Put("myRank", myRank).Put("roundsPlayed", roundsPlayed)
			.Put("level", level).Put("bid", GameConstants.levels[level].bid).Put("reward", GameConstants.levels[level].reward);
		if (gameId != null) {
			args.Put("gameId", gameId);
		}
		return args;
	}

	#endregion

	#region Friends

	/// <summary>Sends a friend request to the user (7 already a friend, 8 not found, 10 blocked).</summary>
	public void AddFriend(string userId, APICallback<BeloteAPIError> callback) {
		RunForError("AddFriend", new JsonObject().Put("userId", userId), callback);
	}

	/// <summary>Sends a friend request to the user with that short code (7, 8, 10 as AddFriend).</summary>
	public void AddFriendByCode(string code, APICallback<BeloteAPIError> callback) {
		RunForError("AddFriendByCode", new JsonObject().Put("code", code), callback);
	}

	/// <summary>Accepts the user's friend request; the user gets a FriendAccept push.</summary>
	public void AcceptFriend(string userId, APICallback<UserDataResponse> callback) {
		RunForUser("AcceptFriend", new JsonObject().Put("userId", userId), callback);
	}

	public void RemoveFriend(string friendId, APICallback<UserDataResponse> callback) {
		RunForUser("RemoveFriend", new JsonObject().Put("friendId", friendId), callback);
	}

	/// <summary>Asks a friend for coins (9 when the friend blocks gift requests).</summary>
	public void AskForHelp(string friendId, APICallback<BeloteAPIError> callback) {
		RunForError("AskForHelp", new JsonObject().Put("friendId", friendId), callback);
	}

	/// <summary>Gives coins to the user; the answer holds our new balance.</summary>
	public void SendGift(string receiverId, int amount, APICallback<UserDataResponse> callback) {
		RunForUser("SendGift", new JsonObject().Put("receiverId", receiverId).Put("amount", amount), callback);
	}

	/// <summary>
	/// Links the Facebook account now logged in (GlobalGameObject.game.fbManager) to ours and makes
	/// friends of its Facebook friends who play. The answer's user.friendIds holds only the friends
	/// the link added. Code 11: the Facebook account already belongs to another account.
	/// </summary>
	public void LinkFacebook(string accessToken, string[] friendIds, APICallback<UserDataResponse> callback) {
		string fbid = null;
		if (GlobalGameObject.game != null && GlobalGameObject.game.fbManager != null) {
			fbid = GlobalGameObject.game.fbManager.FacebookId;
		}
		JsonArray ids = new JsonArray();
		if (friendIds != null) {
			foreach (string id in friendIds) {
				ids.Put(id);
			}
		}
		JsonObject args = new JsonObject().Put("accessToken", accessToken).Put("fbid", fbid).Put("friendIds", ids);
		Run("LinkFacebook", args, delegate(JsonObject reply, BeloteAPIError error) {
			UserDataResponse response = new UserDataResponse();
			response.error = error;
			if (error == null) {
				response.error = Read(delegate() {
					response.user = ReadUser(reply.GetJsonObject("user"));
					response.user.friendIds = ReadStrings(reply.GetJsonArray("newFriendIds"));
				});
			}
			Answer(callback, response);
		});
	}

	/// <summary>A user's profile: the public fields, or all of them for the signed-in user.</summary>
	public void GetUserProfile(string userId, APICallback<UserDataResponse> callback) {
		RunForUser("GetUserProfile", new JsonObject().Put("userId", userId), callback);
	}

	/// <summary>Everything LoadMyData needs: the signed-in user, its notifications and the server's app version.</summary>
	public void GetMyData(APICallback<MyDataResponse> callback) {
		Run("GetMyData", new JsonObject(), delegate(JsonObject reply, BeloteAPIError error) {
			MyDataResponse response = new MyDataResponse();
			response.error = error;
			if (error == null) {
				response.error = Read(delegate() {
					response.user = ReadUser(reply.GetJsonObject("user"));
					JsonArray list = reply.GetJsonArray("notifications");
					for (int i = 0; i < list.Length; i++) {
						response.notifications.Add(ReadNotification(list.GetJsonObject(i)));
					}
					response.version = reply.GetString("version");
				});
			}
			Answer(callback, response);
		});
	}

	/// <summary>The signed-in user's unique id (null when the call fails).</summary>
	public void GetLongCode(APICallback<string> callback) {
		Run("GetLongCode", new JsonObject(), delegate(JsonObject reply, BeloteAPIError error) {
			string code = null;
			if (error == null) {
				error = Read(delegate() {
					code = reply.GetString("code");
				});
			}
			if (error != null) {
				Debug.Log("GetLongCode failed: " + error);
			}
			Answer(callback, code);
		});
	}

	#endregion

	#region Notifications

	/// <summary>Pushes the data to the user under the type ("GameInvite", "GameRefuse"); the answer is whether it was sent.</summary>
	public void SendNotificationToUser(string userId, string type, KiiPushMessageData data, APICallback<bool> callback) {
		JsonObject args = new JsonObject().Put("userId", userId).Put("type", type);
		args.Put("data", data != null ? data.ToJson() : new JsonObject());
		Run("SendNotificationToUser", args, delegate(JsonObject reply, BeloteAPIError error) {
			if (error != null) {
				Debug.Log("SendNotificationToUser failed: " + error);
			}
			Answer(callback, error == null);
		});
	}

	public void DeleteNotification(string notificationId, APICallback<BeloteAPIError> callback) {
		RunForError("DeleteNotification", new JsonObject().Put("notificationId", notificationId), callback);
	}

	public void ClearNotifications(APICallback<BeloteAPIError> callback) {
		RunForError("ClearNotifications", new JsonObject(), callback);
	}

	#endregion

	#region Store and rewards

	/// <summary>Changes the name; a blank name is refused.</summary>
	public void ChangeName(string newName, APICallback<UserDataResponse> callback) {
		RunForUser("ChangeName", new JsonObject().Put("name", newName), callback);
	}

	public void BuyChat(int id, APICallback<UserDataResponse> callback) {
		RunForUser("BuyChat", new JsonObject().Put("id", id), callback);
	}

	public void BuyCards(int id, APICallback<UserDataResponse> callback) {
		RunForUser("BuyCards", new JsonObject().Put("id", id), callback);
	}

	/// <summary>Buys the avatar, which becomes the active one.</summary>
	public void BuyAvatar(int id, APICallback<UserDataResponse> callback) {
		RunForUser("BuyAvatar", new JsonObject().Put("id", id), callback);
	}

	/// <summary>Buys a booster pack: the answer holds the active packs, the booster dates and the free offers.</summary>
	public void BuyPack(int id, APICallback<UserDataResponse> callback) {
		RunForUser("BuyPack", new JsonObject().Put("id", id), callback);
	}

	/// <summary>Code 0 when the avatar is not owned.</summary>
	public void SetActiveAvatar(int id, APICallback<UserDataResponse> callback) {
		RunForUser("SetActiveAvatar", new JsonObject().Put("id", id), callback);
	}

	/// <summary>Adds the reward video's coins.</summary>
	public void ClaimVideoBonus(APICallback<UserDataResponse> callback) {
		RunForUser("ClaimVideoBonus", new JsonObject(), callback);
	}

	/// <summary>Whether today's bonus can be claimed, with the bonuses of yesterday, today and tomorrow.</summary>
	public void CheckDailyBonus(APICallback<CheckDailyBonusResponse> callback) {
		Run("CheckDailyBonus", new JsonObject(), delegate(JsonObject reply, BeloteAPIError error) {
			CheckDailyBonusResponse response = new CheckDailyBonusResponse();
			response.error = error;
			if (error == null) {
				response.error = Read(delegate() {
					response.canClaim = reply.GetBool("canClaim");
					response.previousBonus = reply.GetInt("previousBonus");
					response.currentBonus = reply.GetInt("currentBonus");
					response.nextBonus = reply.GetInt("nextBonus");
				});
			}
			Answer(callback, response);
		});
	}

	/// <summary>Claims today's bonus (an error when it was already claimed today).</summary>
	public void ClaimDailyBonus(APICallback<ClaimDailyBonusResponse> callback) {
		Run("ClaimDailyBonus", new JsonObject(), delegate(JsonObject reply, BeloteAPIError error) {
			ClaimDailyBonusResponse response = new ClaimDailyBonusResponse();
			response.error = error;
			if (error == null) {
				response.error = Read(delegate() {
					response.money = reply.GetInt("money");
				});
			}
			Answer(callback, response);
		});
	}

	#endregion

	#region Leaderboards and settings

	public void GetSurroundingLeaderbords(APICallback<SurroundingLeaderboardResponse> callback) {
		Run("GetSurroundingLeaderbords", new JsonObject(), delegate(JsonObject reply, BeloteAPIError error) {
			SurroundingLeaderboardResponse response = new SurroundingLeaderboardResponse();
			response.error = error;
			if (error == null) {
				response.error = Read(delegate() {
					response.beforeMe = ReadRows(reply.GetJsonArray("beforeMe"));
					response.afterMe = ReadRows(reply.GetJsonArray("afterMe"));
				});
			}
			Answer(callback, response);
		});
	}

	public void GetTopLeaderbords(APICallback<TopLeaderboardResponse> callback) {
		Run("GetTopLeaderbords", new JsonObject(), delegate(JsonObject reply, BeloteAPIError error) {
			TopLeaderboardResponse response = new TopLeaderboardResponse();
			response.error = error;
			if (error == null) {
				response.error = Read(delegate() {
					response.topPlayers = ReadRows(reply.GetJsonArray("topPlayers"));
				});
			}
			Answer(callback, response);
		});
	}

	/// <summary>Leaves a message for the game's team; subject and body must not be blank.</summary>
	public void SubmitContact(string subject, string body, APICallback<BeloteAPIError> callback) {
		RunForError("SubmitContact", new JsonObject().Put("subject", subject).Put("body", body), callback);
	}

	public void SetBlockFriendRequests(bool blocked, APICallback<BeloteAPIError> callback) {
		RunForError("SetBlockFriendRequests", new JsonObject().Put("blocked", blocked), callback);
	}

	public void SetBlockGiftRequests(bool blocked, APICallback<BeloteAPIError> callback) {
		RunForError("SetBlockGiftRequests", new JsonObject().Put("blocked", blocked), callback);
	}

	#endregion

	#region Calls and replies

	private delegate void ReplyHandler(JsonObject reply, BeloteAPIError error);

	private delegate void ReplyReader();

	/// <summary>
	/// Runs the server code entry; the handler gets the reply, or the error when the entry could not
	/// run or answered { "error": { "code", "message" } }.
	/// </summary>
	private void Run(string entry, JsonObject args, ReplyHandler handler) {
		Kii.ServerCodeEntry(entry).Execute(args, delegate(JsonObject reply, Exception e) {
			BeloteAPIError error = null;
			if (e != null) {
				error = new BeloteAPIError(-1, e.Message);
			} else if (reply == null) {
				error = new BeloteAPIError(-1, "The server sent no reply");
			} else if (reply.Has("error")) {
				error = ReadError(reply);
			}
			handler(error == null ? reply : null, error);
		});
	}

	private void RunForError(string entry, JsonObject args, APICallback<BeloteAPIError> callback) {
		Run(entry, args, delegate(JsonObject reply, BeloteAPIError error) {
			Answer(callback, error);
		});
	}

	private void RunForUser(string entry, JsonObject args, APICallback<UserDataResponse> callback) {
		Run(entry, args, delegate(JsonObject reply, BeloteAPIError error) {
			UserDataResponse response = new UserDataResponse();
			response.error = error;
			if (error == null) {
				response.error = Read(delegate() {
					response.user = ReadUser(reply.GetJsonObject("user"));
				});
			}
			Answer(callback, response);
		});
	}

	private static void Answer<T>(APICallback<T> callback, T response) {
		if (callback != null) {
			callback(response);
		}
	}

	/// <summary>Runs the reader; a reply that lacks what it reads gives an error instead.</summary>
	private static BeloteAPIError Read(ReplyReader reader) {
		try {
			reader();
			return null;
		} catch (Exception e) {
			return new BeloteAPIError(-1, "Unexpected reply from the server: " + e.Message);
		}
	}

	private static BeloteAPIError ReadError(JsonObject reply) {
		try {
			JsonObject json = reply.GetJsonObject("error");
			return new BeloteAPIError(json.GetInt("code"), json.GetString("message"));
		} catch (Exception e) {
			return new BeloteAPIError(-1, "Unexpected error reply from the server: " + e.Message);
		}
	}

	private static BeloteAPIUser ReadUser(JsonObject json) {
		BeloteAPIUser user = new BeloteAPIUser();
		user.name = json.GetString("name");
		user.money = json.GetInt("money");
		user.exp = json.GetInt("exp");
		user.elo = json.GetInt("elo");
		user.highestElo = json.GetInt("highestElo");
		user.lastRank = json.GetInt("lastRank");
		user.highestRank = json.GetInt("highestRank");
		user.activeAvatar = json.GetInt("activeAvatar");
		user.noGames = json.GetInt("noGames");
		user.gamesWon = json.GetInt("gamesWon");
		user.gamesLost = json.GetInt("gamesLost");
		// The rest is sent for the signed-in user only.
		if (json.Has("shortCode")) {
			user.shortCode = json.GetString("shortCode");
			user.fbid = json.GetString("fbid");
			user.note = json.GetString("note");
			user.friendIds = ReadStrings(json.GetJsonArray("friendIds"));
			user.chatOwned = ReadInts(json.GetJsonArray("chatOwned"));
			user.cardsOwned = ReadInts(json.GetJsonArray("cardsOwned"));
			user.avatarsOwned = ReadInts(json.GetJsonArray("avatarsOwned"));
			user.packsActive = ReadInts(json.GetJsonArray("packsActive"));
			user.freeCards = json.GetInt("freeCards");
			user.freeAvatar = json.GetInt("freeAvatar");
			user.boosterDate = ReadDate(json.GetString("boosterDate"));
			user.moneyBoosterDate = ReadDate(json.GetString("moneyBoosterDate"));
			user.friendRequestsBlocked = json.GetBool("friendRequestsBlocked");
			user.giftRequestsBlocked = json.GetBool("giftRequestsBlocked");
		}
		return user;
	}

	private static List<LeaderboardUser> ReadRows(JsonArray array) {
		List<LeaderboardUser> rows = new List<LeaderboardUser>();
		for (int i = 0; i < array.Length; i++) {
			JsonObject json = array.GetJsonObject(i);
			LeaderboardUser row = new LeaderboardUser();
			row.id = json.GetString("id");
			row.name = json.GetString("name");
			row.activeAvatar = json.GetInt("activeAvatar");
			row.elo = json.GetInt("elo");
			rows.Add(row);
		}
		return rows;
	}

	/// <summary>A notification as the server keeps it: id, type, relatedUser, time and data.</summary>
	private static NGuiNotification ReadNotification(JsonObject json) {
		return new NGuiNotification(json.GetString("id"), (NGuiNotification.NotiType)json.GetInt("type"),
		                            json.GetString("relatedUser"), ReadDate(json.GetString("time")),
		                            json.Has("data") ? json.GetJsonObject("data") : new JsonObject());
	}

	private static string[] ReadStrings(JsonArray array) {
		string[] values = new string[array.Length];
		for (int i = 0; i < values.Length; i++) {
			values[i] = array.GetString(i);
		}
		return values;
	}

	private static List<int> ReadInts(JsonArray array) {
		List<int> values = new List<int>();
		for (int i = 0; i < array.Length; i++) {
			values.Add(array.GetInt(i));
		}
		return values;
	}

	/// <summary>An ISO 8601 time as local time.</summary>
	private static DateTime ReadDate(string text) {
		return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToLocalTime();
	}

	#endregion
}
