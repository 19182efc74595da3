/*
 * Keeps the player's friend list and notification feed. The constructor stores the given friend
 * ids and fills friends, first from a static cache and then from a Kii query for the ids not yet
 * cached. It also subscribes to the API's push events. Each push is put at the front of
 * Notifications and counted as new. Assigning Notifications recounts new entries against the
 * static lastSeenNotification, which SeenNotifications resets to now and the global Save persists.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.GamePlayObjects;
using Assets.Scripts.GamePlay.Managers;
using KiiCorp.Cloud.Storage;
using JsonOrg;
using UnityEngine;
using System.Security.Cryptography;

public class GameFriendNotificationManager
{
	/// <summary>
	/// Static, so friend data fetched by one manager is reused when a later manager is built.
	/// RemoveFriend deletes entries from it as well.
	/// </summary>
	private static Dictionary<string, NGuiFriend> friendsDict = new Dictionary<string, NGuiFriend>();
	public List<NGuiFriend> friends = new List<NGuiFriend>();

	public List<string> friendIds;
	public LinkedList<NGuiNotification> notifications;
	public List<string> onlineFriends = new List<string>();

	/// <summary>
	/// Static and nullable, so it is shared by every instance and written into the save file.
	/// </summary>
	public static DateTime? lastSeenNotification;

	public LinkedList<NGuiNotification> Notifications {
		get {
			return notifications;
		}
		// Iterates the assigned list, so a null value throws here. The count is rebuilt from zero,
		// and it counts only entries whose time is strictly later than lastSeenNotification.
		set {
			notifications = value;
			newNotificationCount = 0;
			Debug.Log("NOTIII " + lastSeenNotification);

			foreach (NGuiNotification notification in notifications) {
				if (lastSeenNotification != null && notification.time > lastSeenNotification) {
					newNotificationCount++;
				}
			}

		}
		
	}


	private int newNotificationCount = 0;
	public int NewNotificationCount {
		get {
			return newNotificationCount;
		}
	}



	public GameFriendNotificationManager(String[] fri)
	{
		if (lastSeenNotification == null) {
			// An early fixed date makes every loaded notification count as new until
			// SeenNotifications runs.
			lastSeenNotification = new DateTime(1990, 1, 1);
		}

		friendIds = new List<string>();
		foreach (string s in fri) {
			friendIds.Add(s);
		}
		LoadFriendsDataFromKii();
		// HandleNotification handles four event types. OnFriendAccept also gets the second handler
		// below, so an accept both adds a notification and loads the new friend.
		GlobalGameObject.game.api.OnFriendAccept += HandleNotification;
		GlobalGameObject.game.api.OnReceivedGift += HandleNotification;
		GlobalGameObject.game.api.OnFriendRequest += HandleNotification;
		GlobalGameObject.game.api.OnAskedForHelp += HandleNotification;
		GlobalGameObject.game.api.OnFriendAccept += (message) => {
			JsonObject json = new JsonObject(message.ToJson().GetString("stringifiedData"));
			string friendId = json.GetString("relatedUser");
			// A friend list loaded after the accept already holds the id.
			if (!friendIds.Contains(friendId)) {
				friendIds.Add(friendId);
				LoadFriendsDataFromKii();
			}
		};
	}

	private void HandleNotification(PushToUserMessage message) {
		Debug.Log("New notification !: "+message.KiiTopic.Name);
		// Pushes that arrive before Notifications has been assigned are neither stored nor
		// counted.
		if (Notifications != null) {
			JsonObject json = new JsonObject(message.ToJson().GetString("stringifiedData"));
			Notifications.AddFirst(UnityConstants.ConvertJsonObjectToNGuiNotification(json));
			newNotificationCount++;
		}
	}
	
	/// <summary>
	/// Returns the current ids plus an object {"id": id} in one array; friendIds itself is not
	/// changed.
	/// </summary>
	public JsonArray GetJsonArrayWithNewFriendId(string id) {
		JsonArray oldJson = UnityConstants.ConvertStringArrayToJsonArray(friendIds.ToArray());
		JsonObject idJson = new JsonObject("{\"id\": "+id+"}");
		oldJson.Put(idJson);
		return oldJson;
	}

	/// <summary>
	/// Ids are appended without a duplicate check; the load that follows queries only ids that are
	/// not cached yet.
	/// </summary>
	public void AddFriends(params string[] friendIds) {
		this.friendIds.AddRange(friendIds);
		LoadFriendsDataFromKii();
	}

	/// <summary>
	/// Clears the friend from the list, ids, static cache and online list; only the first matching
	/// entry in friends is removed.
	/// </summary>
	public void RemoveFriend(string friendId) {
		for (int i = 0; i < friends.Count; i++) {
			if (friends[i].id == friendId) {
				friends.RemoveAt(i);
				break;
			}
		}
		friendIds.Remove(friendId);
		if (friendsDict.ContainsKey(friendId)) {
			friendsDict.Remove(friendId);
		}
		onlineFriends.Remove(friendId);
	
	}
	/// <summary>
	/// Ids that have no cache entry yet; gives an empty list when friendIds is null.
	/// </summary>
	private List<string> UncachedFriends {
		get {
			List<string> toLoad = new List<string>();
			if (friendIds != null) {
				foreach (string id in friendIds) {
					if (!friendsDict.ContainsKey(id)) {
						toLoad.Add(id);
					}
				}
				
			}
			return toLoad;
		}
	}

	public void SeenNotifications() {
		
		newNotificationCount = 0;
		// Save writes this time to disk, so the new-count stays correct after a restart.
		lastSeenNotification = DateTime.Now;
		GlobalGameObject.game.Save();
	}
	private void LoadFriendsDataFromKii() {
		Debug.Log("loading friends " + friendIds.ToArray());
		Debug.Log("loading friends " + friendIds.Count);
		if (friendIds.Count < 1) {
			return;
		}
		// Friends cached by an earlier instance are listed at once; only the others are queried.
		foreach (string id in friendIds) {
			if (friendsDict.ContainsKey(id) && !friends.Contains(friendsDict[id])) {
				friends.Add(friendsDict[id]);
			}
		}
		// All uncached ids are fetched with a single IN query on "_id" in the "mydata" bucket.
		KiiBucket bucket = Kii.Bucket("mydata");
		List<string> queryFriendIds = UncachedFriends;
		if (queryFriendIds.Count == 0) {
			Debug.Log("All friends cached");
			return;
		}
		KiiQuery query = new KiiQuery(KiiClause.InWithStringValue("_id", queryFriendIds.ToArray()));
		// The callback runs when the query completes. On error nothing is cached, so a later load
		// asks for the same ids again.
		bucket.Query(query, (KiiQueryResult<KiiObject> result, Exception e) => {
			if (e != null) {
				Debug.Log("Error loading friends " + e.Message);
				return;
			}
			foreach (KiiObject o in (List<KiiObject>)result) {
				NGuiFriend f = new NGuiFriend(o.GetString("_id"), o.GetString("name"),
				                           o.GetInt("lastRank"), o.GetInt("highestRank"), o.GetInt("money"), o.GetInt("activeAvatar"), o.GetInt("exp"), o.GetInt("noGames"), o.GetInt("gamesWon"));
				// Two loads that overlap before either returns bring the same friend twice; the
				// second is skipped.
				if (friendsDict.ContainsKey(o.GetString("_id"))) {
					continue;
				}
				friendsDict.Add(o.GetString("_id"), f);
				friends.Add(f);
				Debug.Log("NguiName : " + o["name"]);
			}
		});
	}




}
