using System;
using System.Collections.Generic;
using System.Globalization;
using KiiCorp.Cloud.Storage;
using UnityEngine;

/// <summary>
/// Signs the player in to the Kii backend and loads their data into GlobalGameObject. Sits on the
/// global object and connects when the game starts: the account whose access token is kept in
/// PlayerPrefs "token" is restored, or a new account is made and its token kept there.
/// </summary>
public class MyKiiInitializeBehaviour : MonoBehaviour
{
	public string appId = "baloot";
	public string appKey = "baloot-app-key";

	/// <summary>This build's version; older than the version the server expects means outdatedVersion.</summary>
	public string appVersion = "1.0";

	/// <summary>Seconds before a failed connection or data load is tried again.</summary>
	public float retryDelay = 10f;

	/// <summary>
	/// Run once when a (re)connection and the data load finish, then cleared.
	/// </summary>
	public GlobalGameObject.VoidDelegate connectedCallback;

	/// <summary>Counts Connect calls, so the answers of an older attempt are ignored.</summary>
	private int attempt = 0;

	/// <summary>
	/// Only the global object's manager connects (a copy of the global object destroys itself).
	/// </summary>
	void Start () {
		if (GlobalGameObject.game != null && GlobalGameObject.game.kiiManager == this) {
			Connect ();
		}
	}

	/// <summary>
	/// Initialises Kii and signs in: the stored account when there is a token, else a new account.
	/// A stored token the server does not know (its account is gone) also makes a new account; a
	/// failure of the connection is tried again after retryDelay. LoadMyData follows.
	/// </summary>
	public void Connect () {
		// A retry of Connect or LoadMyData waiting from an earlier failure is dropped.
		CancelInvoke ();
		int thisAttempt = ++attempt;
		GlobalGameObject.game.dataRefreshed = false;

		Kii.Initialize (appId, appKey);

		if (PlayerPrefs.HasKey ("token") && !string.IsNullOrEmpty (PlayerPrefs.GetString ("token"))) {
			KiiUser.LoginWithToken (PlayerPrefs.GetString ("token"), delegate(KiiUser user, Exception e) {
				if (thisAttempt != attempt) {
					return;
				}
				if (e == null) {
					Debug.Log ("Kii user restored: " + user.ID);
					LoadMyData ();
				} else if (e is UnauthorizedAccessException) {
					Debug.Log ("Stored Kii account not found (" + e.Message + "), making a new one");
					Register (thisAttempt);
				} else {
					ConnectionFailed (e);
				}
			});
		} else {
			Register (thisAttempt);
		}
	}

	private void Register (int thisAttempt) {
		KiiUser.RegisterAsPseudoUser (delegate(KiiUser user, Exception e) {
			if (thisAttempt != attempt) {
				return;
			}
			if (e != null) {
				ConnectionFailed (e);
				return;
			}
			Debug.Log ("Kii user made: " + user.ID);
			PlayerPrefs.SetString ("token", KiiUser.AccessToken);
			PlayerPrefs.Save ();
			LoadMyData ();
		});
	}

	private void ConnectionFailed (Exception e) {
		Debug.Log ("Kii connection failed: " + e.Message + "; trying again in " + retryDelay + " s");
		Invoke ("Connect", retryDelay);
	}

	/// <summary>
	/// Loads the signed-in user's data into GlobalGameObject.game (name, coins, exp, counts, elo,
	/// codes, note, store, block flags), makes a new friNotiManager from the friend ids and gives it
	/// the notifications, sets outdatedVersion and dataRefreshed, runs connectedCallback and saves.
	/// A failed load is tried again after retryDelay.
	/// </summary>
	public void LoadMyData () {
		CancelInvoke ();
		int thisAttempt = attempt;
		GlobalGameObject.game.api.GetMyData (delegate(BeloteAPI.MyDataResponse response) {
			if (thisAttempt != attempt) {
				return;
			}
			if (response.error != null) {
				Debug.Log ("Loading the user's data failed: " + response.error.message + "; trying again in " + retryDelay + " s");
				Invoke ("LoadMyData", retryDelay);
				return;
			}
			ApplyMyData (response);
		});
	}

	private void ApplyMyData (BeloteAPI.MyDataResponse response) {
		GlobalGameObject game = GlobalGameObject.game;
		BeloteAPI.BeloteAPIUser user = response.user;

		game.userName = user.name;
		game.moneyManager = new GameMoneyManager (user.money);
		game.experienceManager = new GameExperienceManager (user.exp);
		game.profileManager = new GameProfileManager (user.noGames, user.gamesWon, user.lastRank, user.highestRank);
		game.profileManager.LastRank = user.lastRank;
		game.profileManager.HighestRank = user.highestRank;
		game.elo = user.elo;
		game.highestElo = user.highestElo;
		game.shortCode = user.shortCode;
		game.fbid = user.fbid;
		game.note = user.note;

		game.storeManager.setGameStoreArrays (user.chatOwned, user.cardsOwned, user.avatarsOwned, user.packsActive);
		game.storeManager.BoosterDate = user.boosterDate;
		game.storeManager.MoneyBoosterDate = user.moneyBoosterDate;
		game.storeManager.FreeAvatar = user.freeAvatar;
		game.storeManager.FreeCards = user.freeCards;
		game.storeManager.AvatarIndex = user.activeAvatar;

		game.friendRequestsBlocked = user.friendRequestsBlocked;
		game.giftRequestsBlocked = user.giftRequestsBlocked;

		// The old manager (another account's, or this one's before a reload) stops hearing pushes.
		if (game.friNotiManager != null) {
			game.api.RemoveListener (game.friNotiManager);
		}
		game.friNotiManager = new GameFriendNotificationManager (user.friendIds);
		game.friNotiManager.Notifications = new LinkedList<NGuiNotification> (response.notifications);
		// Pushes are heard only from here on: a push taken before the data arrived would list its
		// notification a second time.
		game.api.ListenForPushes ();

		game.outdatedVersion = CompareVersions (appVersion, response.version) < 0;
		game.dataRefreshed = true;

		if (connectedCallback != null) {
			GlobalGameObject.VoidDelegate callback = connectedCallback;
			connectedCallback = null;
			callback ();
		}
		// The save file follows the server's data.
		game.Save ();
	}

	/// <summary>
	/// Compares dotted versions number by number ("1.2" is older than "1.10"; a missing or
	/// non-numeric part counts as 0): negative when a is older than b.
	/// </summary>
	public static int CompareVersions (string a, string b) {
		string[] x = (a ?? string.Empty).Split ('.');
		string[] y = (b ?? string.Empty).Split ('.');
		for (int i = 0; i < Math.Max (x.Length, y.Length); i++) {
			int p = 0;
			int q = 0;
			if (i < x.Length) {
				int.TryParse (x [i], NumberStyles.Integer, CultureInfo.InvariantCulture, out p);
			}
			if (i < y.Length) {
				int.TryParse (y [i], NumberStyles.Integer, CultureInfo.InvariantCulture, out q);
			}
			if (p != q) {
				return p < q ? -1 : 1;
			}
		}
		return 0;
	}
}
